/*
 * Static instance, set in Awake, that fires the Start or Unlocked trigger on CrateAnimator; the
 * last instance to wake is the one used.
 */
using MovementEffects;
using UnityEngine;

public class PrankCrateAnimation : MonoBehaviour
{
	public Animator CrateAnimator;
	public static PrankCrateAnimation Instance;

	void Awake()
	{
		Instance = this;
	}

	public void PlayCrateIntroAnimation()
	{
		CrateAnimator.SetTrigger("Start");
	}

	public void CrateConquered()
	{
		CrateAnimator.SetTrigger("Unlocked");
	}
}
