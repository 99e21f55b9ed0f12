/*
 * Caches the first UIRectLerpGlobal under each child, rebuilding the cache on enable or when
 * PopulateNow is ticked. HighlightThis aims the chosen entry at the first slot's start and shifts
 * the others down through animator triggers.
 */
using Branevia.Pepe.Misc;
using System.Collections.Generic;
using UnityEngine;

public class RectLerpReordableList : MonoBehaviour
{
	List<UIRectLerpGlobal> UIRectLerps = new List<UIRectLerpGlobal>();
	int IndexToHighlight;
	public bool PopulateNow;

	void OnEnable()
	{
		PopulateList();
	}

	void PopulateList()
	{
		UIRectLerps.Clear();
		for (int i = 0; i < transform.childCount; i++)
		{
			UIRectLerps.Add(transform.GetChild(i).GetComponentsInChildren<UIRectLerpGlobal>()[0]);
		}
	}

	public void HighlightThis(UIRectLerpGlobal HighlightThis)
	{
		IndexToHighlight = UIRectLerps.IndexOf(HighlightThis);

		HighlightThis.positionEnd = UIRectLerps[0].positionStart;

		// Entries from index 1 up to the chosen one get MoveDown, and the loop stops after the
		// chosen one gets Highlight. If the choice is index 0 or not in the list, every entry from
		// index 1 on moves down.
		for (int i = 1; i < UIRectLerps.Count; i++)
		{
			if (i + 1 < UIRectLerps.Count)
				UIRectLerps[i].positionEnd = UIRectLerps[i + 1].positionStart;
			UIRectLerps[i].GetComponentInParent<Animator>().SetTrigger("MoveDown");

			if (i == IndexToHighlight)
			{
				UIRectLerps[i].GetComponentInParent<Animator>().SetTrigger("Highlight");
				break;
			}
		}
	}

	void Update()
	{
		if (PopulateNow)
		{
			PopulateList();
			PopulateNow = false;
		}
	}
}
