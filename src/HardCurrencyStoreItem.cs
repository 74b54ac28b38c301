/*
 * One store row. Setup binds it to a product, shows only the icon child whose name matches the
 * product's ReferenceName, fills in the reward and price, and wires the buy button. A successful
 * purchase closes the store, pushes the purchased panel with the amount and refreshes the shop's
 * state.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HardCurrencyStoreItem : MonoBehaviour
{
    public TextSource Reward;
    public TMP_Text Price;
    public Button Button;
    public Transform Icons;

    private HardCurrencyIAP iap;

    public void Setup(HardCurrencyIAP iap)
    {
        this.iap = iap;

        for (int i = 0; i < Icons.childCount; i++)
        {
            Transform icon = Icons.GetChild(i);
            icon.gameObject.SetActive(icon.name == iap.ReferenceName);
        }

        Reward.SetInteger("Amount", iap.Amount);
        UpdatePrice();

        // Each Setup call adds another listener, so Setup is called once per row.
        Button.onClick.AddListener(Buy);

        LocalizationHelper.LocalizeFont(Price);
    }

    public void UpdatePrice()
    {
        Price.text = Purchaser.Instance.ProductPrice(iap.ProductId);
    }

    private void Buy()
    {
        Purchaser.Instance.BuyProduct(iap.ProductId, () =>
        {
            Gui.Views.HardCurrencyStore.Pop();
            Gui.Views.HardCurrencyPurchased.Push(iap.Amount);
            Gui.Views.Shop.UpdateState();
        }, () =>
        {
        });
    }
}
