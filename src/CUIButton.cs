using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Button that also reports holding: OnButtonDown on pointer down, OnButtonUp on pointer up.
/// </summary>
public class CUIButton : Button, IPointerDownHandler, IPointerUpHandler
{
    public System.Action OnButtonDown;
    public System.Action OnButtonUp;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (OnButtonDown != null) OnButtonDown();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (OnButtonUp != null) OnButtonUp();
    }
}
