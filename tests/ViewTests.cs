/*
 * Checks scene views once dinos are bought: the dino gallery and its focus, photo mode's camera,
 * capture and sharing, plus two UI pieces built directly, the debug overlay texture and the
 * UICircle ring mesh.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ViewTests : Play
{
    [Fact]
    public void DinoGalleryShowsEveryDinoAndFocusesTheCentreOne()
    {
        BuyDinos(2);
        Run("tap Gui/TopBar/DinoButton");
        DinoListItem[] items = Views.DinoList.GetComponentsInChildren<DinoListItem>();
        // The gallery lists 8 dinos whatever is owned; unowned ones, like items[2] with two
        // bought, hide their count, freeze the animator at speed 0 and use NotOwnedMaterial.
        Assert.Equal(8, items.Length);
        Assert.Equal("1", items[0].CountText.GetComponent<TMPro.TMP_Text>().text);
        Assert.Equal("+10% production", items[0].DescriptionText.text);
        Assert.False(items[2].CountText.gameObject.activeSelf);
        Assert.Equal(0, items[2].DinoBehaviour.Animator.speed);
        Assert.Same(Views.DinoList.NotOwnedMaterial, items[2].GetComponentInChildren<Renderer>().sharedMaterial);
        Assert.Equal("<sprite name=Food> 176", Text("Gui/DinoList/NewDinoPrice"));
        Assert.True(items[0].Focus);
        // Dragging 600 to the left moves focus from the first dino to the third.
        Run("drag -600 0");
        Assert.False(items[0].Focus);
        Assert.True(items[2].Focus);
        Run("back");
        Assert.False(Views.DinoList.Visible);
    }

    [Fact]
    public void PhotoModeCyclesDinosTurnsZoomsAndShares()
    {
        BuyDinos(3);
        Run("tap Gui/TopBar/PhotoButton");
        DinoBehaviour[] dinos = Game.Instance.World.Dinos.ToArray();
        // The dinos are stopped so the camera pivot can be compared with a fixed position after
        // the 3-second wait.
        foreach (DinoBehaviour dino in dinos) dino.StopMoving();
        Run("tap Gui/DinoCamera/NextButton", "wait 3");
        Assert.True((dinos[0].transform.position - Views.DinoCamera.CameraPivot.position).magnitude < 0.1f);
        Run("tap Gui/DinoCamera/PreviousButton", "drag 100 0", "wheel -10", "wheel -10");
        // One drag of 100 moves the scroll offset to 30, checked to one decimal place, and two
        // wheel steps of -10 leave the distance at 40.
        Assert.Equal(30, Views.DinoCamera.Scroll.Offset.x, 1);
        Assert.Equal(40, Views.DinoCamera.Distance);
        Run("tap Gui/DinoCamera/TakePictureButton");
        Assert.True(Views.DinoPhoto.Visible);
        string photo = Path.Combine(Application.persistentDataPath, "photo.png");
        // Only the first byte of photo.png is checked, the first byte of the PNG signature.
        Assert.Equal(0x89, File.ReadAllBytes(photo)[0]);
        Run("tap Gui/DinoPhoto/ShareButton");
        Assert.Equal(photo, Sharing.Shared[Sharing.Shared.Count - 1].Key);
        Assert.Equal("Look at my dino!", Sharing.Shared[Sharing.Shared.Count - 1].Value);
        Run("tap Gui/DinoPhoto/DiscardButton");
        Assert.True(Views.DinoCamera.Visible);
    }

    [Fact]
    public void DebugBoxesPaintEachButtonInItsOwnColour()
    {
        DebugPanel debug = Find("Gui/Debug").GetComponent<DebugPanel>();
        debug.width = 400;
        debug.height = 200;
        Run("debug");
        Texture2D texture = debug.DebugImage.sprite.texture;
        // At 400 × 200 the corner pixel is blue, the centre green, and a pixel near the top edge
        // transparent.
        Assert.Equal(Color.blue, texture.GetPixel(5, 5));
        Assert.Equal(Color.green, texture.GetPixel(200, 100));
        Assert.Equal(new Color(0, 0, 0, 0), texture.GetPixel(200, 190));
    }

    [Fact]
    public void CircleIsARingOfQuads()
    {
        UICircle circle = new GameObject("Circle").AddComponent<UICircle>();
        circle.rectTransform.sizeDelta = new Vector2(200, 100);
        circle.Subdivisions = 4;
        UnityEngine.UI.VertexHelper mesh = circle.Mesh;
        // Four subdivisions give four quads: 4 × 4 = 16 vertices and 4 × 6 = 24 indices.
        Assert.Equal(16, mesh.currentVertCount);
        Assert.Equal(24, mesh.currentIndexCount);
        var outer = new UnityEngine.UI.UIVertex();
        var inner = new UnityEngine.UI.UIVertex();
        mesh.PopulateUIVertex(ref outer, 0);
        mesh.PopulateUIVertex(ref inner, 1);
        // In the 200 × 100 rect, outer vertex 0 sits at x 50, half the height, and inner vertex 1
        // at (45, 0).
        Assert.Equal(50, outer.position.x, 3);
        Assert.Equal(45, inner.position.x, 3);
        Assert.Equal(0, inner.position.y, 3);
    }
}
