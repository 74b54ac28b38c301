using System;

public static class ShopItems
{
    public static MultiplierShopItem AdWatchBoost = new MultiplierShopItem { Multiplier = 1, Cost = 10 };
}

/// <summary>
/// Something bought with hard currency. Buy(true) gives it free; Buy(false) takes Cost first.
/// </summary>
public abstract class ShopItem
{
    public int Cost;

    public bool CanBuy()
    {
        return SaveManager.Current.HardCurrency >= Cost;
    }

    public void Buy(bool free)
    {
        if (!free)
        {
            if (!CanBuy()) return;
            SaveManager.Current.HardCurrency -= Cost;
        }
        Apply();
    }

    protected abstract void Apply();
}

/// <summary>
/// Adds what the buildings would make over TimeWarp.
/// </summary>
public class TimeWarpShopItem : ShopItem
{
    public TimeSpan TimeWarp;

    protected override void Apply()
    {
        OfflineProgress progress = Game.Instance.Incremental.Progress(TimeWarp);
        for (int i = 0; i < progress.Diff.Count; i++)
        {
            Game.Instance.Incremental.IncrementAmount(progress.Diff[i]);
        }
    }
}

/// <summary>
/// Raises the ad boost's multiplier for good.
/// </summary>
public class MultiplierShopItem : ShopItem
{
    public int Multiplier;

    protected override void Apply()
    {
        SaveManager.Current.AdBoostMultiplier += Multiplier;
    }
}

public class Gift
{
    public int HardCurrencyAmount;
}
