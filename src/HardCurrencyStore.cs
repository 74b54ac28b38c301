/*
 * A store panel with one row per hard-currency product in IAPs.List, cloned once from ItemTemplate
 * at Start. IAP entries of other types are skipped. Each time the panel is shown, it refreshes the
 * player's hard-currency total and every row's price label.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HardCurrencyStore : Panel
{
    public Button CloseButton;
    public HardCurrencyStoreItem ItemTemplate;
    public TextSource TotalText;

    private List<HardCurrencyStoreItem> items = new List<HardCurrencyStoreItem>();

    public override void Start()
    {
        base.Start();

        CloseButton.onClick.AddListener(Pop);

        // The template is disabled first, so each clone has to be enabled explicitly. The template
        // itself is never added to items.
        ItemTemplate.gameObject.SetActive(false);
        for (int i = 0; i < IAPs.List.Count; i++)
        {
            HardCurrencyIAP iap = IAPs.List[i] as HardCurrencyIAP;
            if (iap != null)
            {
                HardCurrencyStoreItem item = Instantiate(ItemTemplate.gameObject, ItemTemplate.transform.position, ItemTemplate.transform.rotation, ItemTemplate.transform.parent).GetComponent<HardCurrencyStoreItem>();
                item.gameObject.SetActive(true);
                item.Setup(iap);
                items.Add(item);
            }
        }
    }

    public override void ShowInstant()
    {
        base.ShowInstant();

        // The balance and prices are re-read on every show, not only at Start, so they reflect
        // changes since the last visit.
        UpdateTotal();
        for (int i = 0; i < items.Count; i++)
        {
            items[i].UpdatePrice();
        }
    }

    private void UpdateTotal()
    {
        TotalText.SetInteger("Amount", SaveManager.Current.HardCurrency);
        TotalText.Apply();
    }

    public override bool HandlesBackButton { get { return true; } }

    public override void OnBackButton()
    {
        Pop();
    }
}
