/*
 * A tutorial panel that can only be dismissed; the OK button and the back button both pop it.
 */
using UnityEngine.UI;
using UnityEngine.Events;

public class BarteringTutorial : Panel {

    public Button OkButton;

    public override void Start() {
        base.Start();

        OkButton.onClick.AddListener(Pop);
    }

    public override bool HandlesBackButton {
        get { return true; }
    }

    public override void OnBackButton() {
        Pop();
    }
}
