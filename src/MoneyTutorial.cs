/*
 * An information panel that pops itself when its OK button or back is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoneyTutorial : Panel
{
    public Button OkButton;

    public override void Start()
    {
        base.Start();

        OkButton.onClick.AddListener(Pop);
    }

    public override bool HandlesBackButton { get { return true; } }

    public override void OnBackButton()
    {
        Pop();
    }
}
