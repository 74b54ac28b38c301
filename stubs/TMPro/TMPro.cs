// Stand-in for TextMesh Pro's text components and font asset.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : UnityEngine.Object { }

    public class TMP_Text : Graphic
    {
        public string text { get; set; }
        public TMP_FontAsset font;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
