/*
 * Asks the player to confirm a prestige. It shows the percentage multiplier the current prestige
 * points would give and turns on a dedicated prompt camera while shown. Both hide paths and the
 * back button turn that camera off again, and Yes hides the panel before running the prestige.
 */
using Incremental;
using UnityEngine;
using UnityEngine.UI;

public class AsteroidPromptPanel : Panel {

    public Button YesButton;
    public Button NoButton;
    public TextSource PromptText;

    public override void Start() {
        base.Start();

        YesButton.onClick.AddListener(Prestige);
        NoButton.onClick.AddListener(Hide);
    }

    public override void ShowInstant() {
      
        base.ShowInstant();

        // update prompt
        double multiplier = Game.Instance.Incremental.MultiplierForPrestigePoints(Game.Instance.Incremental.PrestigePointsGenerated).Value;
        PromptText.SetInteger("Percent", Mathf.RoundToInt((float)multiplier * 100));
        PromptText.Apply();

        Game.Instance.World.AsteroidPromptCamera.SetActive(true);
    }

    public override void Hide()
    {
        // The camera is left alone while the game isn't ready or the camera reference is null.
        if (Game.Instance.Ready && Game.Instance.World.AsteroidPromptCamera != null)
        {
            Game.Instance.World.AsteroidPromptCamera.SetActive(false);
        }
        base.Hide();
    }

    public override void HideInstant() {
        base.HideInstant();

        if (Game.Instance.Ready && Game.Instance.World.AsteroidPromptCamera != null)
        {
            Game.Instance.World.AsteroidPromptCamera.SetActive(false);
        }
    }

    void Prestige() {
        // Hiding first turns the prompt camera off before the prestige runs.
        Hide();
        Game.Instance.DoPrestige();
    }

    public override bool HandlesBackButton {
        get { return true; }
    }

    public override void OnBackButton() {
        Hide();
    }
}
