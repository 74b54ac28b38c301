/*
 * A yes/no prompt. Yes closes it and pushes the hard-currency store, while No and back only close
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HardCurrencyPrompt : Panel
{
    public Button YesButton;
    public Button NoButton;

    public override void Start()
    {
        base.Start();

        YesButton.onClick.AddListener(() =>
        {
            // Pop runs first, so the prompt is off the stack before the store is pushed.
            Pop();
            Gui.Views.HardCurrencyStore.Push();
        });
        NoButton.onClick.AddListener(() =>
        {
            Pop();
        });
    }

    public override bool HandlesBackButton { get { return true; } }

    public override void OnBackButton()
    {
        Pop();
    }
}
