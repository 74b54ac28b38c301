/*
 * Shows a captured photo. Show writes the texture as PNG to photo.png under the persistent data
 * path and displays it as a sprite, and Share hands that same path to the sharing helper. Discard
 * and back both hide the panel and reopen the dino camera view.
 */
using System.IO;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class DinoPhotoPanel : Panel
{
    public Button DiscardButton;
    public Button ShareButton;
    public Image Photo;

    public override void Start()
    {
        base.Start();

        DiscardButton.onClick.AddListener(Discard);
        ShareButton.onClick.AddListener(Share);
    }

    public void Show(Texture2D texture)
    {
        base.Show();

        File.WriteAllBytes(PhotoPath(), texture.EncodeToPNG());
        // The sprite covers the whole texture, with its pivot at the centre and 100 pixels per
        // unit.
        Photo.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100.0f);
    }

    private void Discard()
    {
        Hide();
        Gui.Views.DinoCamera.Show();
    }

    private void Share()
    {
        Sharing.Share(PhotoPath(), ScriptLocalization.PhotoShareText);
    }

    private string PhotoPath()
    {
        return Path.Combine(Application.persistentDataPath, "photo.png");
    }

    public override bool HandlesBackButton { get { return true; } }

    public override void OnBackButton()
    {
        Discard();
    }
}
