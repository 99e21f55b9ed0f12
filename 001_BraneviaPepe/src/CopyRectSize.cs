/*
 * Copies another RectTransform's sizeDelta onto this one when PasteRect is called, also in edit
 * mode; its own RectTransform is cached in OnEnable.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
[ExecuteInEditMode]
public class CopyRectSize : MonoBehaviour
{
	public RectTransform TargetToCopy;

	RectTransform TargetToPasteRect;

	private void OnEnable()
	{
		if (TargetToPasteRect == null)
			TargetToPasteRect = this.gameObject.GetComponent<RectTransform>();
	}

	public void PasteRect()
	{
		if (TargetToCopy != null)
		{
			TargetToPasteRect.sizeDelta = TargetToCopy.sizeDelta;
		}
	}
}
