/*
 * Asks RectListContainer to highlight the configured Target when HighlightNow is called.
 */
using Branevia.Pepe.Misc;
using UnityEngine;

public class HighlightThisRectLerp : MonoBehaviour
{
	public RectLerpReordableList RectListContainer;
	public UIRectLerpGlobal Target;

	public void HighlightNow()
	{
		RectListContainer.HighlightThis(Target);
	}
}
