using System;
using UnityEngine.Purchasing;

public interface IAP
{
    string ReferenceName { get; }
    string ProductId { get; }
    ProductType ProductType { get; }
    int PriceTier { get; set; }
    void ProcessPurchase();
}

public class Purchaser : SingletonMonoBehaviour<Purchaser>
{
    // Null when there is no store, which turns the in-app purchases off.
    public IStore Store = OpenStore();

    public bool UseIAPs
    {
        get { return Store != null; }
    }

    static IStore OpenStore()
    {
        StandInStore store = new StandInStore();
        foreach (IAP iap in IAPs.List)
        {
            store.AddProduct(iap.ProductId, iap.PriceTier);
        }
        return store;
    }

    public string ProductPrice(string id)
    {
        return UseIAPs ? Store.Price(id) : "";
    }

    /// <summary>
    /// A paid product is granted and saved before onSuccess; anything else calls onFailure.
    /// </summary>
    public void BuyProduct(string id, Action onSuccess, Action onFailure)
    {
        if (UseIAPs && Store.Purchase(id))
        {
            IAPs.ProcessPurchase(id);
            SaveManager.Save(true);
            if (onSuccess != null) onSuccess();
        }
        else if (onFailure != null)
        {
            onFailure();
        }
    }
}
