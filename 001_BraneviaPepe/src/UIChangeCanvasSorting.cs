/*
 * Controls TargetCanvas sorting: setting an order also switches overrideSorting on so that the
 * order takes effect, while the other methods toggle override or turn it off.
 */
using UnityEngine;

public class UIChangeCanvasSorting : MonoBehaviour
{
	public Canvas TargetCanvas;

	public void ChangeCanvasSortOrder(int sort)
	{
		if (!TargetCanvas.overrideSorting)
		{
			TargetCanvas.overrideSorting = true;
		}

		TargetCanvas.sortingOrder = sort;
	}

	public void ToggleSortOrder()
	{
		TargetCanvas.overrideSorting = !TargetCanvas.overrideSorting;
	}

	public void SetSortOrderOff()
	{
		TargetCanvas.overrideSorting = false;
	}
}
