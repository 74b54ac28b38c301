/*
 * Runs a daily hard-currency gift. The next gift time is kept in the save, where DateTime.MaxValue
 * means it was never scheduled. Claiming grants the gift and moves that time 24 hours ahead.
 * Notifications are rescheduled each time, so a pending gift gets a reminder.
 */
using System;
using I2.Loc;
using Pomelo.Notifications;

public class GiftManager
{
    static TimeSpan TimeBetweenGifts = TimeSpan.FromHours(24);

    public static void Setup()
    {
        // Removing the handler first keeps repeated Setup calls from registering it twice.
        LocalNotifications.Registers -= SetupNotifications;
        LocalNotifications.Registers += SetupNotifications;

        if (NeverScheduled) ScheduleNextGift();
    }

    public static bool HasGiftAvailable
    {
        get
        {
            if (!Purchaser.Instance.UseIAPs) return false;
            return SaveManager.Current.NextGiftTime < DateTime.Now;
        }
    }

    static bool NeverScheduled
    {
        get { return SaveManager.Current.NextGiftTime == DateTime.MaxValue; }
    }

    static void ScheduleNextGift()
    {
        SaveManager.Current.NextGiftTime = DateTime.Now + TimeBetweenGifts;
        SaveManager.Save(true);

        LocalNotifications.ReScheduleAll();
    }

    /// <summary>
    /// Grants the gift whether or not HasGiftAvailable is true. It saves before rescheduling, and
    /// rescheduling saves again.
    /// </summary>
    public static Gift ClaimGift()
    {
        var gift = new Gift();

        gift.HardCurrencyAmount = 1;
        SaveManager.Current.HardCurrency += gift.HardCurrencyAmount;

        SaveManager.Save(true);
        ScheduleNextGift();

        return gift;
    }

    static void SetupNotifications(LocalNotificationsRegistry registry)
    {
        if (NeverScheduled) return;
        if (!Purchaser.Instance.UseIAPs) return;
        if (HasGiftAvailable) return;

        // Gift
        registry.Add(new NotificationConfig()
        {
            Time = SaveManager.Current.NextGiftTime,
            Message = ScriptLocalization.NotificationGift
        });
    }
}
