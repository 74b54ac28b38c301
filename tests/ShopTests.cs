/*
 * Drives the shop, ad boost, hard currency store, starter pack, daily gift and offline offer
 * through taps on a fresh game, then checks SaveManager.Current and which panels are visible.
 * Tests whose purchase must succeed put PayingStore into Purchaser.Instance.Store first; without
 * it the store buy leaves the balance unchanged.
 */
using System;
using System.Linq;
using Pomelo.Notifications;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests : Play
{
    /// <summary>
    /// Reports a fixed price of $1.00 and accepts every purchase.
    /// </summary>
    class PayingStore : IStore
    {
        public string Price(string productId) { return "$1.00"; }
        public bool Purchase(string productId) { return true; }
    }

    [Fact]
    public void MainMenuButtonsOpenTheirPanelAndCloseTheOthers()
    {
        Run("tap Gui/MainMenu/Settings");
        Assert.True(Views.Settings.Visible);
        Run("tap Gui/MainMenu/Shop");
        Assert.True(Views.Shop.Visible);
        Assert.False(Views.Settings.Visible);
        Save.AdBoostEndTime = DateTime.Now.AddHours(1);
        Save.NextGiftTime = DateTime.Now.AddHours(-1);
        Run("tap Gui/MainMenu/AdBoost");
        Assert.False(Views.Shop.Visible);
        // A boost ending an hour from now shows a timer starting 0:59:5, and a gift due an hour
        // ago raises the new marker while the shop-for-gift hint stays hidden.
        Assert.StartsWith("0:59:5", Text("Gui/MainMenu/AdBoostTimer"));
        Assert.True(Views.MainMenu.NewMarker.activeSelf);
        Assert.False(Views.MainMenu.VisitShopForGiftTutorial.activeSelf);
    }

    [Fact]
    public void WatchedVideosStackFourHoursSixTimesADay()
    {
        Run("tap Gui/MainMenu/AdBoost", "tap Gui/AdBoost/AdButton", "wait 1");
        // Each watched video adds about four hours; the sixth of the day, forced through
        // AdBoostDayCount = 5, stacks to about eight and disables the button.
        Assert.True(Save.AdBoostEndTime > DateTime.Now.AddHours(3.9));
        Assert.True(Views.OfflineReward.Visible);
        Assert.Equal("5 videos left today", Text("Gui/AdBoost/VideosLeftText"));
        Save.AdBoostDayCount = 5;
        Run("tap Gui/AdBoost/AdButton", "wait 1");
        Assert.True(Save.AdBoostEndTime > DateTime.Now.AddHours(7.9));
        Assert.Equal("No videos left today", Text("Gui/AdBoost/VideosLeftText"));
        Assert.False(Views.AdBoost.AdButton.interactable);
    }

    [Fact]
    public void BoostBoughtWithHardCurrencyOrPromptedWhenShort()
    {
        Run("tap Gui/MainMenu/AdBoost", "tap Gui/AdBoost/InAppButton");
        Assert.True(Views.HardCurrencyPrompt.Visible);
        Run("tap Gui/HardCurrencyPrompt/NoButton");
        Save.HardCurrency = 10;
        Run("tap Gui/AdBoost/InAppButton");
        // With 0 hard currency the buy opens the prompt; with 10 it spends all 10 for a ×3 boost
        // of about four hours.
        Assert.Equal(0, Save.HardCurrency);
        Assert.Equal(3, Save.AdBoostMultiplier);
        Assert.True(Save.AdBoostEndTime > DateTime.Now.AddHours(3.9));
    }

    [Fact]
    public void StoreListsPacksAndTheStandInStoreNeverPays()
    {
        Run("tap Gui/MainMenu/Shop", "tap Gui/Shop/HardCurrencyStoreButton");
        Assert.Equal(5, Views.HardCurrencyStore.GetComponentsInChildren<HardCurrencyStoreItem>().Length);
        Run("tap Gui/HardCurrencyStore/ItemTemplate(Clone)#3/Button");
        // The default store completes no purchase, so the balance stays 0 and no confirmation
        // shows; with PayingStore the same pack gives 240.
        Assert.Equal(0, Save.HardCurrency);
        Assert.False(Views.HardCurrencyPurchased.Visible);
        Purchaser.Instance.Store = new PayingStore();
        Run("tap Gui/HardCurrencyStore/ItemTemplate(Clone)#3/Button");
        Assert.Equal(240, Save.HardCurrency);
        Assert.Equal("240", Text("Gui/HardCurrencyPurchased/MessageText"));
    }

    [Fact]
    public void PaidStarterPackGivesCurrencyTimeWarpAndMultiplier()
    {
        Build("Workplace1");
        Purchaser.Instance.Store = new PayingStore();
        Run("tap Gui/MainMenu/Shop", "tap Gui/Shop/StarterPackButton");
        Assert.Equal(40, Save.HardCurrency);
        Assert.Equal(14, Save.AdBoostMultiplier);
        // Workplace1 is built first so the time warp has something producing; the check needs at
        // least 7 × 24 × 3600 = 604800 food.
        Assert.True(Amount(IncrementalCurrency.Food) >= 7 * 24 * 3600);
        Assert.True(Views.HardCurrencyPurchased.Visible);
    }

    [Fact]
    public void DailyGiftComesAfterADayAndIsNotified()
    {
        Assert.True(Save.NextGiftTime > DateTime.Now.AddHours(23.9));
        // A fresh game sets the gift a day ahead and schedules exactly one notification at that
        // time.
        Assert.Equal(Save.NextGiftTime, LocalNotifications.Scheduled.Single().Time);
        Save.NextGiftTime = DateTime.Now.AddHours(-1);
        Run("tap Gui/MainMenu/Shop", "tap Gui/Shop/GiftButton");
        Assert.Equal(1, Save.HardCurrency);
        Assert.True(Views.HardCurrencyGifted.Visible);
        Assert.True(Save.NextGiftTime > DateTime.Now.AddHours(23.9));
        // Claiming moves the gift a day ahead and leaves a single notification, not a second one.
        Assert.Equal(Save.NextGiftTime, LocalNotifications.Scheduled.Single().Time);
    }

    [Fact]
    public void OfflineEarningsAreOfferedForAnAd()
    {
        Build("Workplace1");
        Rules.LastSaveTime = DateTime.Now.AddHours(-1);
        // The save is written with LastSaveTime an hour back and the host restarted, so the load
        // sees an hour away and offers earnings.
        System.IO.File.WriteAllText(System.IO.Path.Combine(Application.persistentDataPath, "save.json"), JsonUtility.ToJson(Save));
        Host.Start();
        Assert.True(Views.OfflineOffer.Visible);
        double before = Amount(IncrementalCurrency.Food);
        Run("tap Gui/OfflineOffer/YesButton", "wait 1");
        // Taking the offer after an hour away adds between 3600 and 3605 food.
        Assert.InRange(Amount(IncrementalCurrency.Food) - before, 3600, 3605);
        Assert.True(Views.OfflineReward.Visible);
    }
}
