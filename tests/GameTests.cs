/*
 * Runs the game end to end and checks what the player would see and what gets saved. Each test
 * drives the game through inherited helpers. Run takes commands such as "tap <path>", "hold <path>
 * <n>", "wait <seconds>" and "back", while Build, Give, Amount, Text and Find set up or read state
 * by building type name, currency or slash-separated object path. Assertions then check Rules,
 * Save, the Views and engine objects, so renaming a scene object or changing a cost or rate breaks
 * the matching test. The using static of IncrementalCurrency lets Food, Wood and Money be written
 * unqualified.
 */
using Incremental;
using UnityEngine;
using Xunit;
using static IncrementalCurrency;

public class GameTests : Play
{
    [Fact]
    public void StartShowsMenusFirstSiteAndHousing()
    {
        Assert.True(Game.Instance.Ready);
        Assert.True(Views.MainMenu.Visible && Views.TopBar.Visible);
        // The first site is expected to cost 10 food, which the build test below spends down to 0.
        Assert.Equal("10 <sprite name=Food>", Text("Game/World/Workplace1/BuildHUD/BuildCost"));
        Assert.False(Find("Game/World/Workplace2/BuildHUD").activeSelf);
        Assert.True(Find("Game/World/Housing/Age1").activeSelf);
        Assert.False(Find("Game/World/Housing/Age2").activeSelf);
    }

    [Fact]
    public void BuildSpendsSpawnsAndShowsTheCreateSequence()
    {
        Run("tap Game/World/Workplace1/BuildHUD/BuildButton");
        Building building = Rules.GetBuildingOfType(BuildingTypes.ByName("Workplace1"));
        Assert.NotNull(building);
        Assert.Equal(0, Amount(Food));
        Assert.Same(building, Game.Instance.World.BuildingSites[0].BuildingBehaviour.Building);
        Assert.NotNull(Views.BuildingStats.GetBuildingHud(building));
        Assert.True(Views.BuildingCreate.Visible);
        Assert.Equal("Berry Bushes", Text("Gui/BuildingCreate/Name"));
        Assert.Equal(100, Social.Reported["build_Workplace1"]);
        Assert.True(Game.Instance.World.BuildingSites[0].CreateTimeline.state == UnityEngine.Playables.PlayState.Playing);
        Assert.False(Find("Game/World/Workplace2/BuildHUD/BuildButton").GetComponent<UnityEngine.UI.Button>().interactable);
    }

    [Fact]
    public void BuildingsProduceEveryPeriod()
    {
        Build("Workplace1");
        double before = Amount(Food);
        // At the one-per-second rate shown in GenerationContinuous, three seconds of waiting add
        // exactly 3 food. The Total text is that amount formatted by double.ToString.
        Run("wait 3");
        Assert.Equal(before + 3, Amount(Food));
        Assert.Equal((before + 3).ToString(), Text(Hud + "Total"));
        Assert.Equal("1 /s", Text(Hud + "GenerationContinuous"));
        Assert.Equal("1", Text(Hud + "CurrentLevel"));
    }

    [Fact]
    public void ImproveAndTheHoldTutorial()
    {
        Build("Workplace1");
        Save.StartTutorialComplete = true;
        Give(Food, 1000);
        Run("wait 0.1");
        Assert.True(Find(Hud + "HoldTutorial").activeSelf);
        // Ten taps take the level from 1 to 11, one level per tap. Finishing them is expected to
        // hide the hold tutorial and mark it complete.
        for (int i = 0; i < 10; i++) Run("tap " + Hud + "ImproveButton");
        Assert.Equal(11, Rules.GetBuildingOfType(BuildingTypes.List[0]).ImprovementLevel);
        Assert.False(Find(Hud + "HoldTutorial").activeSelf);
        Assert.True(Save.HoldTutorialComplete);
        Rules.Amounts[0] = 0;
        Give(Food, 0);
        Assert.False(Find(Hud + "ImproveButton").GetComponent<UnityEngine.UI.Button>().interactable);
    }

    [Fact]
    public void LevelUpShortensThePeriodAndSwapsTheModel()
    {
        Build("Workplace1");
        Give(Food, 1e6);
        // Taps 1 through 24 are 24 improvements, so level 1 becomes 25 by the one-per-tap count of
        // the previous test. The level-up button is expected at that level.
        for (int i = 1; i < 25; i++) Run("tap " + Hud + "ImproveButton");
        Assert.True(Find(Hud + "LevelUpButton").activeSelf);
        Run("tap " + Hud + "LevelUpButton");
        BuildingSite site = Game.Instance.World.BuildingSites[0];
        // The generation period is expected to fall from the 1 second of the production test to
        // 0.6, checked to three decimals.
        Assert.Equal(0.6, site.BuildingBehaviour.Building.GenerationPeriod, 3);
        Assert.True(Views.BuildingLevelUp.Visible);
        Assert.True(site.BuildingBehaviour.Levels[1].activeSelf);
        Assert.True(site.UpgradeTimeline.state == UnityEngine.Playables.PlayState.Playing);
    }

    [Fact]
    public void BarterMovesTenPercentIntoTheEarlierCurrency()
    {
        Build("Workplace1");
        Give(Food, 200);
        Build("Workplace2");
        Assert.True(Views.BarteringTutorial.Visible);
        Rules.Amounts[0] = 0;
        Give(Wood, 100);
        foreach (Building building in Rules.Buildings) building.SecondsSinceLastGeneration = -100;
        // One tap is expected to move 10 of the 100 wood, ten percent, and raise food from 0 to
        // 50. A hold of 1 on the same button must leave under 60 wood.
        Run("tap Gui/BuildingStats/ExchangeTemplate(Clone)/Button");
        Assert.Equal(90, Amount(Wood), 0);
        Assert.Equal(50, Amount(Food), 0);
        Run("hold Gui/BuildingStats/ExchangeTemplate(Clone)/Button 1");
        Assert.True(Amount(Wood) < 60);
    }

    [Fact]
    public void SingleCurrencyAgeUsesMoneyAndShowsTheTutorial()
    {
        Rich();
        foreach (BuildingType type in BuildingTypes.List)
        {
            if (type.Age != "Age3") Build(type.Name);
        }
        // Building every type outside Age3 is expected to bring up the money tutorial, price the
        // fifth type's upgrade in Money and switch even the first type's output to Money.
        Assert.True(Views.MoneyTutorial.Visible);
        Assert.Equal(Money, Rules.GetPrice(BuildingTypes.List[4].IncrementalUpgrade).Currency);
        Assert.Equal(Money, Rules.GetBuildingOfType(BuildingTypes.List[0]).GenerationCurrency(Rules));
        Assert.True(Find("Game/World/Housing/Age3").activeSelf);
    }

    [Fact]
    public void BuyADinoShowsItsNameAndBonus()
    {
        Give(Food, 10);
        Assert.True(Views.BuildingStats.DinoUnlockButton.Visible);
        Run("tap Gui/BuildingStats/DinoUnlockButton/Button");
        Assert.Equal(1, Rules.DinosTotal);
        Assert.True(Views.DinoUnlock.Visible);
        Assert.Equal("Rex", Views.DinoUnlock.DescriptionText.text);
        Assert.Equal("+10% production", Views.DinoUnlock.BonusText.text);
        Run("tap Gui/DinoUnlock/CloseButton");
        DinoBehaviour dino = Game.Instance.World.Dinos[0];
        Assert.Equal(Layer.Dino, dino.gameObject.layer);
        // One dino is not enough for the rating prompt; FlowTests expects it after the third.
        Assert.False(Views.RateUs.Visible);
    }
}

public class FlowTests : Play
{
    [Fact]
    public void RateUsShowsAfterAThirdDinoAndAnswersStopOrReschedule()
    {
        // Two dinos from the helper and one bought directly make three. Closing the unlock view
        // after the third is expected to show the rating prompt.
        BuyDinos(2);
        Game.Instance.BuyDino();
        Run("tap Gui/DinoUnlock/CloseButton");
        Assert.True(Views.RateUs.Visible);
        Run("tap Gui/RateUs/LaterButton");
        Assert.True(Save.NextRateUsTime > System.DateTime.Now.AddDays(2));
        // Later must push the next prompt more than two days ahead. The time is then cleared and
        // the prompt shown again to test Yes.
        Save.NextRateUsTime = System.DateTime.MinValue;
        Views.RateUs.Show();
        Run("tap Gui/RateUs/YesButton", "wait 1");
        Assert.True(Save.RateUsDisabled);
        // Exactly one page is expected to have been opened: the one from Yes.
        Assert.Single(Application.OpenedURLs);
        Assert.True(Views.OfflineReward.Visible);
    }

    [Fact]
    public void PrestigeResetsTheRunAndKeepsTheBonus()
    {
        Build("Workplace1");
        // Four million produced is expected to show 315 in the prompt. Yes is expected to grant 63
        // prestige points, clear every building and return the first site to its build HUD.
        Rules.Produced = 4e6;
        Run("tap Gui/TopBar/AsteroidButton");
        Assert.Equal("315", Text("Gui/AsteroidPrompt/PromptText"));
        Assert.True(Game.Instance.World.AsteroidPromptCamera.activeSelf);
        Run("tap Gui/AsteroidPrompt/YesButton");
        Assert.Equal(63, Rules.PrestigePoints);
        Assert.Null(Rules.GetBuildingOfType(BuildingTypes.List[0]));
        Assert.Null(Game.Instance.World.BuildingSites[0].BuildingBehaviour);
        Assert.True(Find("Game/World/Workplace1/BuildHUD").activeSelf);
        Assert.False(Game.Instance.World.AsteroidPromptCamera.activeSelf);
    }

    [Fact]
    public void BackKeyGoesToTheTopPanelElseAsksToExit()
    {
        // The first back press closes the open shop. With no panel open, back asks to exit; No
        // closes that prompt, and Yes sets the flag read from Application.QuitRequested.
        Run("tap Gui/MainMenu/Shop", "back");
        Assert.False(Views.Shop.Visible);
        Run("back");
        Assert.True(Views.ConfirmExit.Visible);
        Run("tap Gui/ConfirmExit/NoButton");
        Assert.False(Views.ConfirmExit.Visible);
        Run("back", "tap Gui/ConfirmExit/YesButton");
        Assert.True(Application.QuitRequested);
    }

    [Fact]
    public void PanelsFadeWhileAShownPanelsMaskCoversThem()
    {
        Views.AsteroidPrompt.Show();
        Run("wait 0.5");
        // Half a second after the prompt shows, the menu is fully faded and the top bar takes no
        // input. After No, the menu's alpha is back to 1 without any wait.
        Assert.Equal(0, Views.MainMenu.CanvasGroup.alpha);
        Assert.False(Views.TopBar.CanvasGroup.interactable);
        Run("tap Gui/AsteroidPrompt/NoButton");
        Assert.Equal(1, Views.MainMenu.CanvasGroup.alpha);
    }

    [Fact]
    public void TappingWorkplace1CompletesTheTapTutorial()
    {
        Build("Workplace1");
        Save.HoldTutorialComplete = true;
        // Play time becomes 1201 seconds, one past twenty minutes, with the hold tutorial marked
        // done, before the tap tutorial is expected to show.
        Save.PlayTime = 20 * 60 + 1;
        Run("wait 0.1");
        Assert.True(Find(Hud + "BuildingTapTutorial").activeSelf);
        // The building is reached as BuildingPrefab(Clone), the name Instantiate gives a copy of
        // an object named BuildingPrefab.
        Run("tap Game/World/Workplace1/BuildingPrefab(Clone)");
        Assert.False(Find(Hud + "BuildingTapTutorial").activeSelf);
        Assert.True(Save.TapBuildingTutorialComplete);
    }
}
