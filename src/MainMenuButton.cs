/*
 * A toggle button that opens or closes one Panel and switches its own look between open and closed
 * using the optional graphic and object pairs. Buttons that share an OtherButtons array act as a
 * group: opening one first closes any other open panel in the group. Close and Open each check the
 * panel's visibility, so calling either in the wrong state does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuButton : MonoBehaviour
{
    public Panel Panel;
    public MainMenuButton[] OtherButtons;
    public Button Button;
    public Graphic OpenGraphic;
    public Graphic CloseGraphic;
    public GameObject OpenGameObject;
    public GameObject CloseGameObject;
    public AudioEvent OpenSound;
    public AudioEvent CloseSound;

    void Start()
    {
        // Start sets the closed-panel look: the open graphic is targeted, the open object is shown
        // and the close object is hidden.
        if (OpenGraphic)
        {
            Button.targetGraphic = OpenGraphic;
        }
        if (OpenGameObject)
        {
            OpenGameObject.SetActive(true);
        }
        if (CloseGameObject)
        {
            CloseGameObject.SetActive(false);
        }
        Button.onClick.AddListener(Click);
    }

    public void Click()
    {
        // MainMenuPanel assigns Panel only after the game is ready, so clicks before that are
        // ignored.
        if (Panel == null)
        {
            return;
        }

        if (Panel.Visible)
        {
            if (CloseSound)
            {
                CloseSound.Play(AudioManager.GetSource(Gui.Instance.gameObject));
            }
            Close();
        }
        else
        {
            for (int i = 0; i < OtherButtons.Length; i++)
            {
                // The shared array contains this button too, so it is skipped here to avoid
                // closing its own panel.
                if (OtherButtons[i] != this) OtherButtons[i].Close();
            }
            if (OpenSound)
            {
                OpenSound.Play(AudioManager.GetSource(Gui.Instance.gameObject));
            }
            Open();
        }
    }

    private void Close()
    {
        if (this.Panel != null && this.Panel.Visible)
        {
            this.Panel.Pop();
            if (OpenGraphic)
            {
                Button.targetGraphic = OpenGraphic;
            }
            if (OpenGameObject)
            {
                OpenGameObject.SetActive(true);
            }
            if (CloseGameObject)
            {
                CloseGameObject.SetActive(false);
            }
        }
    }

    private void Open()
    {
        if (this.Panel != null && !this.Panel.Visible)
        {
            this.Panel.Push();
            if (CloseGraphic)
            {
                Button.targetGraphic = CloseGraphic;
            }
            if (OpenGameObject)
            {
                OpenGameObject.SetActive(false);
            }
            if (CloseGameObject)
            {
                CloseGameObject.SetActive(true);
            }
        }
    }
}
