/*
 * Presents a newly unlocked dino. Push stops the dino and moves it to the housing's reference
 * transform on the DinoUnlock layer. It also points the world camera at the housing's start camera
 * with the dino layer masked out, plays the unlock audio and animation, and hides the dino's MP_
 * props. Hide undoes each of these steps, sends the dino to a random empty grid position and drops
 * the stored reference. Closing with the button also shows the rate-us panel when its conditions
 * hold.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DinoUnlockPanel : Panel
{
    public Transform DinoContainer;
    public TMP_Text DescriptionText;
    public TMP_Text BonusText;
    public Button CloseButton;
    public Button BackgroundButton;

    public float DinoScale = 30;
    private DinoBehaviour dinoBehaviour;

    public override void Start()
    {
        base.Start();

        CloseButton.onClick.AddListener(() => {
            Pop();
            if (Gui.Views.RateUs.ShouldShow)
            {
                Gui.Views.RateUs.Show();
            }
        });

        BackgroundButton.onClick.AddListener(() => {
            if (IsPlaying)
            {
                Sample("Intro", 1f);
            }
        });

        LocalizationHelper.LocalizeFont(DescriptionText);
        LocalizationHelper.LocalizeFont(BonusText);
    }

    public void Push(DinoBehaviour dinoBehaviour)
    {
        Push();

        this.dinoBehaviour = dinoBehaviour;

        DinoState dinoState = Game.Instance.Incremental.FindDinoState(dinoBehaviour.Dino.Name);

        // Line breaks in the display name are removed, so it reads as a single line here.
        DescriptionText.text = dinoBehaviour.Dino.DisplayName.Replace("\n", string.Empty);
        // Only the first multiplier's description is shown. With no state or no multipliers, the
        // bonus text is left empty.
        if (dinoState != null && dinoState.Multipliers.Length > 0)
        {
            BonusText.text = dinoState.Multipliers[0].DisplayDescription;
        }
        else
        {
            BonusText.text = string.Empty;
        }

        dinoBehaviour.StopMoving();

        Transform reference = Game.Instance.World.Housing.CurrentDinoReference;

        dinoBehaviour.transform.position = reference.position;
        dinoBehaviour.transform.rotation = reference.rotation;
        dinoBehaviour.transform.ChangeLayer(Layer.DinoUnlock);

        Game.Instance.WorldCamera.CustomFollow = Game.Instance.World.Housing.CurrentDinoStartCamera;
        Game.Instance.WorldCamera.AudioListener.transform.localPosition = Vector3.back * 100;
        // The dino bits are cleared from the world camera's mask here and set again with |= in
        // Hide. The unlocked dino itself has already moved to the DinoUnlock layer.
        Game.Instance.WorldCamera.Camera.cullingMask &= ~Layer.DinoMask;

        if (dinoBehaviour.UnlockAudio)
        {
            dinoBehaviour.UnlockAudio.Play();
        }

        dinoBehaviour.Animator.SetBool("unlock", true);

        // Hide extra props
        SetActiveProps(dinoBehaviour.transform, false);
    }

    public override void Hide()
    {
        base.Hide();
     
        Game.Instance.WorldCamera.CustomFollow = null;
        Game.Instance.WorldCamera.Camera.cullingMask |= Layer.DinoMask;

        // The reference is null when Hide runs without a preceding Push, or a second time. This
        // way the world restore runs once per Push.
        if (dinoBehaviour != null)
        {
            dinoBehaviour.transform.ChangeLayer(Layer.Dino);
            dinoBehaviour.Animator.SetBool("unlock", false);
            dinoBehaviour.SpherePosition = Game.Instance.World.Grid.ChooseRandomEmptyPosition();
            dinoBehaviour.StartMoving();

            // Unhide extra props
            SetActiveProps(dinoBehaviour.transform, true);

            dinoBehaviour = null;
        }
    }

    /// <summary>
    /// Recursive walk. A transform whose name starts with "MP_" is toggled as a whole and its
    /// children are not visited. Any other transform recurses into every child.
    /// </summary>
    private void SetActiveProps(Transform t, bool active)
    {
        if (t == null) return;

        if (t.name.StartsWith("MP_"))
        {
            t.gameObject.SetActive(active);
        }
        else
        {
            for (int i = 0; i < t.childCount; i++)
            {
                SetActiveProps(t.GetChild(i), active);
            }
        }
    }

    public override bool HandlesBackButton { get { return true; } }

    public override void OnBackButton()
    {
        Pop();
    }
}
