/*
 * Tests the incremental rules directly on a state from IncrementalState.New(), with no scene:
 * exchange, buying and improving buildings, age unlocks, level-ups, timed production, dinos,
 * prestige and offline progress. The constructor loads SaveManager from an empty temp folder,
 * because the boost test sets AdBoostEndTime on SaveManager.Current and the rules' output changes
 * with it.
 */
using System;
using System.IO;
using Incremental;
using Xunit;
using static IncrementalCurrency;

public class RulesTests
{
    readonly IncrementalState state = IncrementalState.New();
    readonly BuildingType first = BuildingTypes.ByName("Workplace1");
    readonly IncrementalUpgrade build = BuildingTypes.List[0].IncrementalUpgrade;
    readonly IncrementalUpgrade dino = Dinos.List[0].IncrementalUpgrade;

    public RulesTests()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
        SaveManager.Load();
    }

    /// <summary>
    /// Writes 1e12 straight into the first 12 Amounts slots.
    /// </summary>
    void Rich() { for (int i = 0; i < 12; i++) state.Amounts[i] = 1e12; }
    double Amount(IncrementalCurrency c) { return state.GetAmount(c).Amount.Value; }
    double Output(IncrementalState s) { return s.GetBuildingOfType(first).GenerationPerPeriod(s).Value; }

    [Fact]
    public void ExchangeAtGameVarsRates()
    {
        state.Amounts[(int)Stone] = 10;
        // Trading 3 stone gives 21 wood, a rate of 7 per stone; the food trade then takes 4 food
        // (10 to 6) yet leaves wood at 21.
        state.Exchange(new IncrementalAmount(Stone, 3), Wood);
        Assert.Equal(7, Amount(Stone));
        Assert.Equal(21, Amount(Wood));
        state.Exchange(new IncrementalAmount(Food, 4), Wood);
        Assert.Equal(6, Amount(Food));
        Assert.Equal(21, Amount(Wood));
    }

    [Fact]
    public void BuildImproveAndAges()
    {
        IncrementalUpgrade unlocked = null;
        var changes = 0;
        state.OnUnlock += u => unlocked = u;
        state.OnChange += () => changes++;
        Assert.Equal(first.ImproveCostAtLevel(0), state.GetPrice(build));
        // The first buy is affordable from the starting amounts, fires OnUnlock with the upgrade
        // and puts the building at level 1; a second buy is not affordable until Rich.
        Assert.True(state.Buy(build));
        Assert.Same(build, unlocked);
        Assert.Equal(1, state.GetBuildingOfType(first).ImprovementLevel);
        Assert.False(state.CanBuy(build));
        Rich();
        unlocked = null;
        var price = state.GetPrice(build);
        Assert.Equal(first.ImproveCostAtLevel(1), price);
        state.Buy(build);
        Assert.Equal(2, state.GetBuildingOfType(first).ImprovementLevel);
        Assert.Equal(1e12 - price.Amount.Value, Amount(price.Currency));
        Assert.Null(unlocked);
        // OnChange fired once per buy, while OnUnlock stayed silent for the improvement of a type
        // already built.
        Assert.Equal(2, changes);

        // Buying every building type of an age unlocks the next one; after ages 0 and 1, prices
        // and production both switch to Money.
        for (int age = 0; age < 2; age++)
        {
            Assert.Same(Ages.List[age], state.LastUnlockedAge());
            Assert.False(state.AgeUnlocked(Ages.List[age + 1]));
            foreach (var type in BuildingTypes.List)
                if (type.Age == Ages.List[age].Name) state.Buy(type.IncrementalUpgrade);
        }
        Assert.True(state.UseSingleCurrency);
        Assert.Equal(Money, state.GetPrice(build).Currency);
        Assert.Equal(Money, state.GetBuildingOfType(first).GenerationCurrency(state));
    }

    [Fact]
    public void LevelUpAfter25ImprovementsShortensThePeriod()
    {
        Rich();
        for (int i = 0; i < 24; i++) state.Buy(build);
        var building = state.GetBuildingOfType(first);
        Assert.False(building.CanLevelUp);
        Assert.Equal(24 / 25f, building.LevelIterationProgress);
        state.Buy(build);
        Assert.True(building.CanLevelUp);
        var period = building.GenerationPeriod;
        building.LevelUp();
        building.LevelUp();
        // After 25 improvements two LevelUp calls leave LevelIterations at 1, so the second call
        // does nothing; the period shrinks by LevelUpIterationTimeMultiplier once, checked to 9
        // places.
        Assert.Equal(1, building.LevelIterations);
        Assert.Equal(period * GameVars.LevelUpIterationTimeMultiplier, building.GenerationPeriod, 9);
    }

    [Fact]
    public void ProductionOverTimeAndTheBoost()
    {
        state.Buy(build);
        state.Tick(first.BasePeriod / 2);
        Assert.Equal(0, Amount(Food));
        state.Tick(first.BasePeriod * 2.5);
        state.Tick(first.BasePeriod / 2);
        // Ticks of 0.5, 2.5 and 0.5 periods sum to 3.5: the first pays nothing, partial time
        // carries across ticks, and only the 3 whole periods pay BaseOutput each.
        Assert.Equal(3 * first.BaseOutput, Amount(Food));
        SaveManager.Current.AdBoostEndTime = DateTime.Now.AddHours(1);
        Rich();
        state.Buy(build);
        // At level 2 with an active boost, output is BaseOutput × 2 × DefaultAdBoostMultiplier,
        // linear in the level.
        Assert.Equal(first.BaseOutput * 2 * GameVars.DefaultAdBoostMultiplier, Output(state));
    }

    [Fact]
    public void DinoPriceAndBonus()
    {
        Assert.Equal(GameVars.DinoCosts[0], state.GetPrice(dino));
        state.Buy(build);
        Rich();
        state.Buy(dino);
        state.Buy(dino);
        // The dino price is indexed by the count owned, so after two buys it is DinoCosts[2].
        Assert.Equal(GameVars.DinoCosts[2], state.GetPrice(dino));
        Assert.Equal(Dinos.List[1].Name, state.DinoStates[1].Name);
        Assert.Equal(Dinos.List[0].Bonus, state.FindDinoState(Dinos.List[0].Name).Multipliers[0].Value);
        // Dino bonuses add rather than multiply: BaseOutput × (1 + bonus0 + bonus1).
        Assert.Equal(first.BaseOutput * (1 + Dinos.List[0].Bonus + Dinos.List[1].Bonus), Output(state), 9);
    }

    [Fact]
    public void PrestigeKeepsThePoints()
    {
        Rich();
        state.Buy(dino);
        state.IncrementAmount(new IncrementalAmount(Wood, 200000));
        Assert.Equal(31, state.PrestigePointsGenerated);
        // Prestige turns the 31 generated points into PrestigePoints and clears the buildings and
        // the generated count, yet the dino bought before still adds its bonus afterwards.
        state.Prestige();
        Assert.Equal(31, state.PrestigePoints);
        Assert.Empty(state.Buildings);
        Assert.Equal(0, state.PrestigePointsGenerated);
        Assert.True(state.Buy(build));
        var bonus = 1 + state.MultiplierForPrestigePoints(31).Value;
        Assert.Equal(first.BaseOutput * (1 + Dinos.List[0].Bonus) * bonus, Output(state), 9);
    }

    [Fact]
    public void OfflineProgressOverASpan()
    {
        Rich();
        state.Buy(build);
        var second = BuildingTypes.List[1];
        state.Buy(second.IncrementalUpgrade);
        // Progress only reports a diff for the 600 seconds, one entry per building in buy order at
        // (600 / BasePeriod) × BaseOutput; the held amounts stay at 1e12.
        var progress = state.Progress(TimeSpan.FromMinutes(10));
        Assert.Equal(600, progress.TimeSpan.TotalSeconds);
        Assert.Equal(2, progress.Diff.Count);
        Assert.Equal(600 / first.BasePeriod * first.BaseOutput, progress.Diff[0].Amount.Value);
        Assert.Equal(new IncrementalAmount(second.GenerationCurrency, 600 / second.BasePeriod * second.BaseOutput), progress.Diff[1]);
        Assert.Equal(1e12, Amount(second.GenerationCurrency));
    }
}
