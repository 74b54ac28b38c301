/*
 * Defines the purchasable products and routes a completed purchase to them. ProcessPurchase
 * compares the product id with every entry in List and lets each match credit the save. The
 * starter pack is one shared instance, exposed on its own and also included in List.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

public class IAPs
{
    public static StarterPackIAP StarterPack = new StarterPackIAP
    {
        HardCurrency = 40,
        TimeWarp = new TimeWarpShopItem { TimeWarp = TimeSpan.FromDays(7) },
        Multiplier = new MultiplierShopItem { Multiplier = 12 },

        PriceTier = 5,
    };

    public static List<IAP> List = new List<IAP>
    {
        new HardCurrencyIAP { Amount = 55, PriceTier = 5 },
        new HardCurrencyIAP { Amount = 115, PriceTier = 10 },
        new HardCurrencyIAP { Amount = 240, PriceTier = 20 },
        new HardCurrencyIAP { Amount = 625, PriceTier = 50 },
        new HardCurrencyIAP { Amount = 1300, PriceTier = 60 },

        StarterPack,
    };

    public static void ProcessPurchase(string id)
    {
        // The loop does not stop at the first match, so every entry with this id is processed. An
        // unknown id does nothing.
        for (int i = 0; i < List.Count; i++)
        {
            if (List[i].ProductId == id)
            {
                List[i].ProcessPurchase();
            }
        }
    }
}

public class HardCurrencyIAP : IAP
{
    public int Amount;

    public string ReferenceName
    {
        // For Amount 55 this gives HardCurrency55, and the product id likewise ends in
        // hardcurrency55.
        get { return "HardCurrency" + Amount; }
    }

    public string ProductId
    {
        get { return "dinopeople.hardcurrency" + Amount; }
    }

    public ProductType ProductType
    {
        // Consumable, so the same pack can be bought again and again.
        get { return ProductType.Consumable; }
    }

    public int PriceTier { get; set; }

    public void ProcessPurchase()
    {
        SaveManager.Current.HardCurrency += Amount;

        SaveManager.Save(true);
    }
}

public class StarterPackIAP : IAP
{
    public int HardCurrency;
    public TimeWarpShopItem TimeWarp;
    public MultiplierShopItem Multiplier;

    public string ReferenceName
    {
        get { return "StarterPack"; }
    }

    public string ProductId
    {
        get { return "dinopeople.starterpack"; }
    }

    public ProductType ProductType
    {
        get { return ProductType.Consumable; }
    }

    public int PriceTier { get; set; }

    /// <summary>
    /// Credits hard currency into the save, then applies the time warp and the multiplier through
    /// their Buy(false) calls.
    /// </summary>
    public void ProcessPurchase()
    {
        SaveManager.Current.HardCurrency += HardCurrency;
        TimeWarp.Buy(false);
        Multiplier.Buy(false);
    }
}
