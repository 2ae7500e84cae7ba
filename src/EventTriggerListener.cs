using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Pointer listener of a UI object: Get finds or adds it, and the object's pointer down, up and
/// click raise onDown, onUp and onClick.
/// </summary>
public class EventTriggerListener : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    public delegate void VoidDelegate();
    public VoidDelegate onClick;
    public VoidDelegate onDown;
    public VoidDelegate onUp;

    public static EventTriggerListener Get(GameObject go)
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null)
        {
            listener = go.AddComponent<EventTriggerListener>();
        }
        return listener;
    }

    /// <summary>
    /// Drops every handler.
    /// </summary>
    public void release()
    {
        onClick = null;
        onDown = null;
        onUp = null;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null) onClick();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (onDown != null) onDown();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (onUp != null) onUp();
    }
}
