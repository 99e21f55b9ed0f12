/*
 * Drives every Animator under CrateParent, including those on inactive objects. Each dispatch
 * method rescans the hierarchy and then sets either the exit trigger or the transition bool.
 */
using System.Collections.Generic;
using UnityEngine;

public class DispatchExitCrate : MonoBehaviour
{
	public Transform CrateParent;
	public string ExitString;
	public string TransitionString;
	readonly List<Animator> _cratesAnimators = new List<Animator>(0);

	public void CrateDetector()
	{
		// The list is cleared first so that a missing or empty parent leaves no animators from an
		// earlier scan.
		_cratesAnimators.Clear();

		if (CrateParent == null || CrateParent.childCount == 0)
		{
			return;
		}

		CrateParent.GetComponentsInChildren(true, _cratesAnimators);
	}

	public void DispatchTriggerNow()
	{
		CrateDetector();

		for (int i = 0; i < _cratesAnimators.Count; i++)
		{
			if (_cratesAnimators[i] == null)
				continue;

			_cratesAnimators[i].SetTrigger(ExitString);
		}
	}

	public void CrateToHolderTransition()
	{
		CrateDetector();

		for (int i = 0; i < _cratesAnimators.Count; i++)
		{
			if (_cratesAnimators[i] == null)
				continue;

			_cratesAnimators[i].SetBool(TransitionString, true);
		}
	}
}
