/*
 * Wires the shop screen's buttons to claiming the gift, buying the starter pack, opening the
 * hard-currency store and closing. It refreshes the gift button, starter pack price and
 * hard-currency total when shown and after each action.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopPanel : Panel
{
    public Button GiftButton;
    public Button StarterPackButton;
    public TextSource StarterPackPrice;
    public Button HardCurrencyStoreButton;
    public TextSource TotalText;
    public Button CloseButton;

    public override void Start()
    {
        base.Start();

        GiftButton.onClick.AddListener(ClaimGift);
        StarterPackButton.onClick.AddListener(BuyStarterPack);
        HardCurrencyStoreButton.onClick.AddListener(Gui.Views.HardCurrencyStore.Push);
        CloseButton.onClick.AddListener(Gui.Views.MainMenu.Shop.Click);
    }

    public override void ShowInstant()
    {
        base.ShowInstant();

        // Opening the shop is itself enough to finish this tutorial step.
        SaveManager.Current.VisitShopForGiftTutorialComplete = true;
        UpdateState();
    }

    public void UpdateState()
    {
        // The gift button only shows while a gift is waiting.
        GiftButton.gameObject.SetActive(GiftManager.HasGiftAvailable);
        StarterPackPrice.SetString("Price", Purchaser.Instance.ProductPrice(IAPs.StarterPack.ProductId));
        TotalText.SetInteger("Amount", SaveManager.Current.HardCurrency);
    }

    void ClaimGift()
    {
        Gift gift = GiftManager.ClaimGift();
        Gui.Views.HardCurrencyGifted.Push(gift.HardCurrencyAmount);
        UpdateState();
    }

    void BuyStarterPack()
    {
        // No failure callback is given, so a failed purchase leaves the panel unchanged.
        Purchaser.Instance.BuyProduct(IAPs.StarterPack.ProductId, () =>
        {
            Gui.Views.HardCurrencyPurchased.Push(IAPs.StarterPack.HardCurrency);
            UpdateState();
        }, null);
    }

    public override bool HandlesBackButton { get { return true; } }

    public override void OnBackButton()
    {
        // Back closes the shop through the same toggle as the close button, and only while it is
        // visible.
        if (Visible)
        {
            Gui.Views.MainMenu.Shop.Click();
        }
    }
}
