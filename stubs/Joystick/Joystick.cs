// Stand-in for the joystick asset: a UI stick whose Horizontal (-1..1) follows the pointer's x
// against the centre and half width of its rect while pressed, and is 0 once let go.
using UnityEngine;
using UnityEngine.EventSystems;

public class Joystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public float Horizontal { get; private set; }

    public void OnPointerDown(PointerEventData eventData) => Follow(eventData);
    public void OnDrag(PointerEventData eventData) => Follow(eventData);
    public void OnPointerUp(PointerEventData eventData) => Horizontal = 0f;

    void Follow(PointerEventData eventData)
    {
        var rt = (RectTransform)transform;
        Horizontal = Mathf.Clamp((eventData.position.x - rt.position.x) / (rt.sizeDelta.x / 2f), -1f, 1f);
    }
}
