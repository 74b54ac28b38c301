/*
 * Offers offline earnings in exchange for watching a video. Show stores the OfflineProgress,
 * prints its duration and builds one row per positive currency amount by cloning the hidden Amount
 * template, after destroying the rows from the previous Show. Yes hides the panel and plays a
 * video. The video's completion callback adds every stored Diff entry, resets the record and shows
 * the reward panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OfflineOfferPanel : Panel
{
    public TextSource Time;
    public TextSource Amount;
    public Button YesButton;
    public Button NoButton;

    private OfflineProgress lastProgress;
    private List<TextSource> generatedAmounts = new List<TextSource>();

    public override void Start()
    {
        base.Start();

        YesButton.onClick.AddListener(ShowAd);
        NoButton.onClick.AddListener(Hide);
    }

    public void Show(OfflineProgress progress)
    {
        base.Show();

        lastProgress = progress;

        Time.SetString("Time", GuiHelper.TimeToString(progress.TimeSpan));
        Time.Apply();

        Amount.gameObject.SetActive(false);
        for (int i = 0; i < generatedAmounts.Count; i++)
        {
            Destroy(generatedAmounts[i].gameObject);
        }
        generatedAmounts.Clear();

        // Clones take the template's sibling index and count upward, so they appear in Diff order
        // where the template sits. For example, a template at index 2 gives rows at 2, 3 and 4,
        // and the template moves after them.
        int siblingIndex = Amount.transform.GetSiblingIndex();
        for (int i = 0; i < progress.Diff.Count; i++)
        {
            IncrementalAmount amount = progress.Diff[i];
            // Zero and negative amounts get no row.
            if (amount.Amount <= 0) continue;

            TextSource item = Instantiate(Amount.gameObject, Amount.transform.position, Amount.transform.rotation, Amount.transform.parent).GetComponent<TextSource>();
            item.transform.SetSiblingIndex(siblingIndex++);
            item.gameObject.SetActive(true);
            generatedAmounts.Add(item);

            item.SetString("Currency", GuiHelper.CurrencySprite(amount.Currency));
            item.SetBigNum("Amount", amount.Amount);
            item.Apply();
        }
    }

    private void ShowAd()
    {
        Hide();
        Game.Instance.StartCoroutine(AdManager.Instance.ShowVideo(() => {
            if (lastProgress.Diff != null)
            {
                for (int i = 0; i < lastProgress.Diff.Count; i++)
                {
                    // Every Diff entry is passed on here, including any that got no row.
                    Game.Instance.Incremental.IncrementAmount(lastProgress.Diff[i]);
                }
            }
            // Resetting the record after granting means the same amounts are not applied a second
            // time through this panel.
            lastProgress = new OfflineProgress();

            Gui.Views.OfflineReward.Show();
        }, null));
    }

    public override bool HandlesBackButton { get { return true; } }

    public override void OnBackButton()
    {
        Hide();
    }
}
