/*
 * Starts the crate intro on the PrankCrateAnimation instance one second after PlayCrateChains is
 * called, using a coroutine on this object.
 */
using MovementEffects;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayPrankCrateAnimation : MonoBehaviour
{
	public void PlayCrateChains()
	{
		Debug.Log("PlayPrankCrateAnimation PlayCrateChains");
		StartCoroutine(PlayCrateChainsRoutine());
	}

	IEnumerator PlayCrateChainsRoutine()
	{
		yield return new WaitForSeconds(1f);
		PrankCrateAnimation.Instance.PlayCrateIntroAnimation();
	}
}
