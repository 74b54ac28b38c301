/*
 * Runs the view layer. GuiView gives each view a timed intro and outro, tracked by a clip name and
 * a clock that Update advances, plus a static Shown list in which the most recently shown view is
 * last. Gui reads that list from the top down to route the back key and world input, and to
 * combine the hide masks of the visible panels. Gui publishes itself in Awake and empties Shown
 * there. TopBarPanel wires its buttons in Start and shows the photo button once the world has a
 * dino.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Flags]
public enum PanelMask
{
    /// <summary>
    /// These are bit flags, so masks combine with |; for example, MainMenu | BuildingHUD is 5.
    /// </summary>
    None = 0,
    MainMenu = 1,
    TopBar = 2,
    BuildingHUD = 4,
}

/// <summary>
/// A view with an intro and an outro. Visible from Show until Hide; the outro then deactivates it.
/// </summary>
public class GuiView : MonoBehaviour
{
    /// <summary>Shown views, in the order they were shown; the last is on top.</summary>
    public static List<GuiView> Shown = new List<GuiView>();

    public float IntroLength = 0.3f;
    public float OutroLength = 0.75f;

    /// <summary>
    /// The playing clip is null when idle, otherwise "Intro" or "Outro"; clipTime is the number of
    /// seconds into it.
    /// </summary>
    string clip;
    float clipTime;

    public bool Visible
    {
        // A view in its outro already counts as hidden while it is still active.
        get { return gameObject.activeSelf && clip != "Outro"; }
    }

    public bool IsPlaying
    {
        get { return clip != null; }
    }

    public virtual void Start()
    {
    }

    protected virtual void Update()
    {
        if (clip == null) return;
        clipTime += Time.deltaTime;
        // Once the time reaches the clip's length, Sample at 1 ends the clip, and an ended outro
        // deactivates the view. With the default lengths an intro ends after 0.3 and an outro
        // after 0.75.
        if (clipTime >= (clip == "Intro" ? IntroLength : OutroLength))
        {
            Sample(clip, 1f);
        }
    }

    public virtual void Show()
    {
        // ShowInstant moves the view to the top of Shown before the intro starts, so the view is
        // visible from this call on.
        ShowInstant();
        clip = "Intro";
        clipTime = 0;
    }

    public virtual void Hide()
    {
        // Hiding a view that is inactive or already leaving does nothing, which keeps the outro
        // clock from restarting.
        if (!Visible) return;
        clip = "Outro";
        clipTime = 0;
    }

    public virtual void ShowInstant()
    {
        clip = null;
        gameObject.SetActive(true);
        // Removing before adding keeps one entry per view and moves a re-shown view to the end,
        // which is the top.
        Shown.Remove(this);
        Shown.Add(this);
    }

    public virtual void HideInstant()
    {
        clip = null;
        gameObject.SetActive(false);
        Shown.Remove(this);
    }

    /// <summary>Jumps the clip to a normalized time; at 1 it has ended.</summary>
    public void Sample(string name, float time = 1f)
    {
        clip = name;
        // The time is scaled by the clip's length: Sample("Outro", 0.5) with OutroLength 0.75 sets
        // clipTime to 0.375.
        clipTime = time * (name == "Intro" ? IntroLength : OutroLength);
        // Below 1 the clip keeps playing from that point. At 1 or more it stops, and an ended
        // outro hides the view at once.
        if (time < 1f) return;
        clip = null;
        if (name == "Outro") HideInstant();
    }
}

/// <summary>
/// The canvas and its views. Panels are pushed and popped; the back key goes to the top shown panel
/// that handles it, or asks to exit.
/// </summary>
public class Gui : MonoBehaviour
{
    public static Gui Instance;

    public static Gui Views
    {
        get { return Instance; }
    }

    public TopBarPanel TopBar;
    public MainMenuPanel MainMenu;
    public Panel Settings;
    public ShopPanel Shop;
    public AdBoostPanel AdBoost;
    public BuildingHUDPanel BuildingStats;
    public BuildingLevelUpPanel BuildingLevelUp;
    public BuildingCreatePanel BuildingCreate;
    public DinoListPanel DinoList;
    public DinoCameraPanel DinoCamera;
    public DinoPhotoPanel DinoPhoto;
    public DinoUnlockPanel DinoUnlock;
    public AsteroidPromptPanel AsteroidPrompt;
    public OfflineOfferPanel OfflineOffer;
    public OfflineRewardPanel OfflineReward;
    public RateUsPanel RateUs;
    public BarteringTutorial BarteringTutorial;
    public MoneyTutorial MoneyTutorial;
    public ConfirmExitPanel ConfirmExit;
    public HardCurrencyPrompt HardCurrencyPrompt;
    public HardCurrencyStore HardCurrencyStore;
    public HardCurrencyPurchased HardCurrencyPurchased;
    public HardCurrencyGifted HardCurrencyGifted;

    bool dragging;

    public GameObject Canvas
    {
        get { return gameObject; }
    }

    /// <summary>The hide masks of every shown panel together.</summary>
    public PanelMask CurrentHideMask
    {
        get
        {
            PanelMask mask = PanelMask.None;
            foreach (GuiView view in GuiView.Shown)
            {
                Panel panel = view as Panel;
                // Hidden panels and views that are not panels add nothing, and a view in its outro
                // no longer hides others.
                if (panel != null && panel.Visible) mask |= panel.HidesMask;
            }
            return mask;
        }
    }

    void Awake()
    {
        Instance = this;
        // Shown is static and would otherwise keep views from an earlier build, so it is emptied
        // when the canvas wakes.
        GuiView.Shown.Clear();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackKey();
        }
        FeedWorldInput();
    }

    /// <summary>
    /// Hands drags, the wheel and pinches over the world to the top shown view that takes them.
    /// </summary>
    void FeedWorldInput()
    {
        WorldInputHandler handler = null;
        // Walks down from the top of Shown and skips views that are hidden or don't take world
        // input, so the topmost visible handler wins even when other views sit above it.
        for (int i = GuiView.Shown.Count - 1; i >= 0 && handler == null; i--)
        {
            if (GuiView.Shown[i].Visible) handler = GuiView.Shown[i] as WorldInputHandler;
        }
        if (handler == null)
        {
            // With no handler, a drag in progress is dropped without a call to DragEnded.
            dragging = false;
            return;
        }
        // A press starts a drag and a held button moves it. The release is tested separately, so
        // it ends the drag on the frame after the last move.
        if (Input.GetMouseButtonDown(0))
        {
            dragging = true;
            handler.DragBegan(Input.mousePosition);
        }
        else if (dragging && Input.GetMouseButton(0))
        {
            handler.Drag(Input.mousePosition);
        }
        if (dragging && Input.GetMouseButtonUp(0))
        {
            dragging = false;
            handler.DragEnded(Input.mousePosition);
        }
        if (Input.mouseScrollDelta != Vector2.zero)
        {
            handler.ScrollWheel(Input.mouseScrollDelta);
        }
        // Only exactly two touches count as a pinch. The value is the change in distance between
        // them this frame: 100 pixels apart before and 120 now gives +20.
        if (Input.touchCount == 2)
        {
            Touch a = Input.GetTouch(0);
            Touch b = Input.GetTouch(1);
            float before = ((a.position - a.deltaPosition) - (b.position - b.deltaPosition)).magnitude;
            handler.Pinch((a.position - b.position).magnitude - before);
        }
    }

    void OnBackKey()
    {
        // Only the topmost visible panel that handles the back key receives it; when there is
        // none, the exit confirmation is shown.
        for (int i = GuiView.Shown.Count - 1; i >= 0; i--)
        {
            Panel panel = GuiView.Shown[i] as Panel;
            if (panel != null && panel.Visible && panel.HandlesBackButton)
            {
                panel.OnBackButton();
                return;
            }
        }
        ConfirmExit.Show();
    }

    public void PushPanel(Panel panel)
    {
        panel.Show();
    }

    public void PopPanel(Panel panel)
    {
        panel.Hide();
    }
}

/// <summary>
/// The bar over the main menu: the dino gallery, photo mode and the asteroid prompt.
/// </summary>
public class TopBarPanel : Panel
{
    public MainMenuButton DinoButton;
    public Button PhotoButton;
    public Button AsteroidButton;

    public override void Start()
    {
        base.Start();

        // DinoButton's Panel is set here rather than by the scene, and the three menu buttons form
        // its group.
        DinoButton.Panel = Gui.Views.DinoList;
        DinoButton.OtherButtons = new MainMenuButton[] { Gui.Views.MainMenu.Settings, Gui.Views.MainMenu.Shop, Gui.Views.MainMenu.AdBoost };
        PhotoButton.onClick.AddListener(Gui.Views.DinoCamera.Show);
        AsteroidButton.onClick.AddListener(Gui.Views.AsteroidPrompt.Show);
    }

    protected override void Update()
    {
        base.Update();

        // Until Game.Start has run, the photo button is left as it is. After that, it shows only
        // once the world has at least one dino.
        if (!Game.Instance.Ready) return;
        PhotoButton.gameObject.SetActive(Game.Instance.World.Dinos.Count > 0);
    }
}
