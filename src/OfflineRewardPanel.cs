/*
 * A reward confirmation panel. OK and back close it with Hide rather than Pop, matching the Show
 * calls that open it.
 */
using UnityEngine.UI;

public class OfflineRewardPanel : Panel
{
    public Button OkButton;

    public override void Start()
    {
        base.Start();

        OkButton.onClick.AddListener(Hide);
    }

    public override bool HandlesBackButton { get { return true; } }

    public override void OnBackButton()
    {
        Hide();
    }
}
