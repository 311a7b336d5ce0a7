/*
 * A Button whose onClick fires only when the pointer reports a click count of exactly two; single
 * and triple clicks do nothing.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DoubleClickButton : Button
{
    public override void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.clickCount == 2)
            onClick.Invoke();
    }
}
