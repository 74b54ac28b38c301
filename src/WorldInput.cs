using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A view that takes input over the world: drags, the mouse wheel and two-finger pinches.
/// </summary>
public interface WorldInputHandler
{
    void DragBegan(Vector3 position);
    void Drag(Vector3 position);
    void DragEnded(Vector3 position);
    void ScrollWheel(Vector2 delta);
    void Pinch(float delta);
}

/// <summary>
/// Turns a drag into an offset: each move adds how far the pointer went since the last one.
/// </summary>
public class ScrollHelper : MonoBehaviour
{
    public Vector2 Offset;

    Vector2 lastPosition;

    public void OnDragBegan(Vector2 position)
    {
        lastPosition = position;
    }

    public void OnDragMove(WorldInputHandler handler, Vector2 position)
    {
        Offset += position - lastPosition;
        lastPosition = position;
    }

    public void OnDragEnded(WorldInputHandler handler, Vector2 position)
    {
        OnDragMove(handler, position);
    }
}

/// <summary>
/// A horizontal scroll: dragging moves Content sideways, within its width.
/// </summary>
public class PomeloScrollRect : MonoBehaviour, IDragHandler
{
    public RectTransform Content;

    public void OnDrag(PointerEventData eventData)
    {
        float left = GetComponent<RectTransform>().rect.xMin;
        float min = left - Mathf.Max(0, Content.sizeDelta.x - GetComponent<RectTransform>().rect.width);
        Vector2 position = Content.anchoredPosition;
        position.x = Mathf.Clamp(position.x + eventData.delta.x, min, left);
        Content.anchoredPosition = position;
    }
}
