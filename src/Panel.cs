/*
 * Base class for GUI panels that Gui.Instance stacks through Push and Pop. Once the game is ready,
 * each frame fades the CanvasGroup toward 0 when PanelMask overlaps Gui.Views.CurrentHideMask, and
 * toward 1 otherwise. Subclasses opt into back-button handling by overriding HandlesBackButton and
 * OnBackButton.
 */
using UnityEngine;

public class Panel : GuiView
{
    public PanelMask PanelMask;
    public PanelMask HidesMask;
    public GameObject[] DisableOnHide;
    public CanvasGroup CanvasGroup;
    
    private float FadeTime = 0.4f;

    public override void Start()
    {
        base.Start();

        // A CanvasGroup is found or added at Start, so Update always has one to fade.
        if (CanvasGroup == null)
        {
            CanvasGroup = GetComponent<CanvasGroup>();
        }
        if (CanvasGroup == null)
        {
            CanvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
    }

    protected override void Update()
    {
        base.Update();

        if (!Game.Instance.Ready)
        {
            return;
        }

        float targetAlpha = 1;
        if ((Gui.Views.CurrentHideMask & PanelMask) != 0)
        {
            targetAlpha = 0;
        }

        CanvasGroup.interactable = targetAlpha > 0;

        if (DisableOnHide != null)
        {
            foreach (var go in DisableOnHide)
            {
                // These objects are active only while the target is fully visible. They switch off
                // as soon as hiding begins, not after the fade.
                go.SetActive(targetAlpha == 1);
            }
        }

        if (CanvasGroup.alpha < targetAlpha)
        {
            // Alpha moves by 1/FadeTime per second, so a full fade takes 0.4 s. At 60 fps, each
            // step is about 0.042.
            CanvasGroup.alpha += Time.deltaTime / FadeTime;
            CanvasGroup.alpha = Mathf.Clamp01(CanvasGroup.alpha);
        }
        else if (CanvasGroup.alpha > targetAlpha)
        {
            CanvasGroup.alpha -= Time.deltaTime / FadeTime;
            CanvasGroup.alpha = Mathf.Clamp01(CanvasGroup.alpha);
        }
    }

    public void Push()
    {
        Gui.Instance.PushPanel(this);
    }

    public void Pop()
    {
        Gui.Instance.PopPanel(this);
    }

    public virtual bool HandlesBackButton
    {
        get { return false; }
    }

    public virtual void OnBackButton()
    {
    }
}
