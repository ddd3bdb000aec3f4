using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Lets a UI object be dragged by the pointer. A drag begins only where DragValidCheckEvent, when
/// set, accepts it; OnPrevBeginDragAction is raised as it begins and OnEndDragAction as it ends,
/// and BackPosition returns the object to where the drag began.
/// </summary>
public class UGUIDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public event Func<PointerEventData, bool> DragValidCheckEvent;
    public event Action<UGUIDrag, PointerEventData> OnPrevBeginDragAction;
    public event Action<UGUIDrag, PointerEventData> OnEndDragAction;

    /// <summary>
    /// When set, the object's own position goes to the pointer plus dragOffset (in screen pixels);
    /// otherwise it keeps the distance from the pointer that it had when the drag began.
    /// </summary>
    public bool isDragOriginPoint;
    public Vector2 dragOffset;

    private bool dragging;
    private Vector3 startLocalPosition;
    private Vector3 grabOffset;

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (DragValidCheckEvent != null && !DragValidCheckEvent(eventData))
        {
            return;
        }
        dragging = true;
        startLocalPosition = transform.localPosition;
        grabOffset = transform.position - ToWorld(eventData.pressPosition);
        if (OnPrevBeginDragAction != null)
        {
            OnPrevBeginDragAction(this, eventData);
        }
        OnDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!dragging)
        {
            return;
        }
        if (isDragOriginPoint)
        {
            transform.position = ToWorld(eventData.position + dragOffset);
        }
        else
        {
            transform.position = ToWorld(eventData.position) + grabOffset;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!dragging)
        {
            return;
        }
        dragging = false;
        if (OnEndDragAction != null)
        {
            OnEndDragAction(this, eventData);
        }
    }

    public void BackPosition()
    {
        transform.localPosition = startLocalPosition;
    }

    // The screen point on the plane of this object, in world space.
    private Vector3 ToWorld(Vector2 screenPosition)
    {
        Vector3 world = Camera.main.ScreenToWorldPoint(screenPosition);
        world.z = transform.position.z;
        return world;
    }
}
