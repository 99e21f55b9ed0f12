using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ManualFeedbackToggle : Toggle
{
    /// <summary>
    /// Clicks no longer switch the toggle by themselves; state changes only through code such as
    /// Select and Deselect.
    /// </summary>
    public override void OnPointerClick(PointerEventData eventData)
    {
        //Do nothing, avoids directs triggers for SFX
    }
}
