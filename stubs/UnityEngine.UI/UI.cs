// Stand-in for Unity UI: events, pointer input, graphics and their meshes, buttons, row layout, raycasts.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.RemoveAll(c => c == call); }

        public void Invoke()
        {
            foreach (var call in calls.ToArray()) call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    /// <summary>Sends a drag to the first object under the pointer, at or above a raycast hit, that takes drags.</summary>
    public class EventSystem : UIBehaviour
    {
        IDragHandler dragged;
        Vector2 lastPosition;

        /// <summary>
        /// Unlike Unity's input module, which takes only the topmost hit and searches its parents,
        /// waits for a drag threshold and sends pointer down, up, click and begin and end drag,
        /// this stub tries each hit in turn and sends only OnDrag.
        /// </summary>
        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                dragged = null;
                var results = new List<RaycastResult>();
                GetComponent<UI.GraphicRaycaster>().Raycast(new PointerEventData(this) { position = Input.mousePosition }, results);
                foreach (var result in results)
                {
                    dragged = result.gameObject.GetComponentInParent<IDragHandler>();
                    if (dragged != null) break;
                }
            }
            else if (dragged != null && (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)))
            {
                dragged.OnDrag(new PointerEventData(this) { position = Input.mousePosition, delta = (Vector2)Input.mousePosition - lastPosition });
            }
            if (Input.GetMouseButtonUp(0)) dragged = null;
            lastPosition = Input.mousePosition;
        }
    }

    public class PointerEventData
    {
        public Vector2 position, delta;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color color;
        public Vector2 uv0;
        public static UIVertex simpleVert = new UIVertex { color = Color.white };
    }

    public class VertexHelper
    {
        List<UIVertex> vertices = new List<UIVertex>();
        List<int> indices = new List<int>();

        public int currentVertCount { get { return vertices.Count; } }
        public int currentIndexCount { get { return indices.Count; } }

        public void Clear()
        {
            vertices.Clear();
            indices.Clear();
        }

        public void AddUIVertexQuad(UIVertex[] quad)
        {
            int first = vertices.Count;
            for (int i = 0; i < 4; i++) vertices.Add(quad[i]);
            foreach (int i in new[] { 0, 1, 2, 2, 3, 0 }) indices.Add(first + i);
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = vertices[i]; }
    }

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;

        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        /// <summary>Stand-in only: the mesh the canvas would draw for this graphic.</summary>
        public VertexHelper Mesh
        {
            get
            {
                var vh = new VertexHelper();
                OnPopulateMesh(vh);
                return vh;
            }
        }

        /// <summary>
        /// Empty here, so a Graphic or Image that does not override it gives an empty mesh; Unity's
        /// base Graphic fills its rect with one quad in its colour, and Unity's Image builds its
        /// own sprite mesh.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper vh) { }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public bool interactable = true;
        public Graphic targetGraphic;

        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }

        public bool IsInteractable()
        {
            if (!interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (var c in t.gameObject.components)
                {
                    if (c is CanvasGroup g && g.enabled && !g.interactable) return false;
                }
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (gameObject.activeInHierarchy && enabled && IsInteractable()) onClick.Invoke();
        }
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal { get { return left + right; } }
    }

    public class HorizontalLayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();

        void LateUpdate() { SetLayoutHorizontal(); }

        // Fits its own width to the row, then places the active children left to right.
        public void SetLayoutHorizontal()
        {
            var own = (RectTransform)transform;
            var row = new List<RectTransform>();
            foreach (var c in own.children)
            {
                if (c.gameObject.activeSelf) row.Add((RectTransform)c);
            }
            float width = padding.horizontal;
            foreach (var c in row) width += c.sizeDelta.x;
            // Unity's HorizontalLayoutGroup leaves its own size to a ContentSizeFitter and also
            // applies spacing, child alignment and child sizing; this stub sets its own width to
            // the children's widths plus padding and has none of those.
            own.sizeDelta = new Vector2(width, own.sizeDelta.y);
            float x = own.rect.xMin + padding.left;
            foreach (var c in row)
            {
                c.localPosition = new Vector3(x - c.rect.xMin, c.localPosition.y, c.localPosition.z);
                x += c.sizeDelta.x;
            }
        }
    }

    public class GraphicRaycaster : UIBehaviour
    {
        // Screen pixels are canvas world units; later graphics in hierarchy order draw on top and come first.
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Graphic[] all = GetComponentsInChildren<Graphic>();
            for (int i = all.Length - 1; i >= 0; i--)
            {
                Graphic g = all[i];
                if (!g.enabled || !g.raycastTarget) continue;
                Vector3 p = g.transform.position, s = g.transform.lossyScale;
                Rect r = g.rectTransform.rect;
                var screen = new Rect(p.x + r.x * s.x, p.y + r.y * s.y, r.width * s.x, r.height * s.y);
                if (screen.Contains(eventData.position)) resultAppendList.Add(new RaycastResult { gameObject = g.gameObject });
            }
        }
    }
}
