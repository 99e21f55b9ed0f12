/*
 * Plays reward or unlock item animations one after another and advances ScreenController once all
 * items of that kind have finished. PlayItem resets a counter to the list size and starts a
 * coroutine that fires each item's show trigger RewardInterval seconds apart. Each item's
 * SendMessageOnState is pointed at this object, and FinishReward and FinishUnlock count down,
 * firing NextString when the counter reaches zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelUpAnimationHelper : MonoBehaviour
{
	public Animator ScreenController;

	[Header("Rewards index is 0, Unlocks is 1")]

	public List<Animator> Rewards;
	public List<Animator> Unlocks;

	public string NextString;
	public string ItemsShow;

	public float RewardInterval;

	int AmountOfRewards;
	int AmountOfUnlocks;

	IEnumerator RewardCoroutine;
	IEnumerator UnlocksCoroutine;

	void Awake()
	{
		if (ScreenController == null)
			ScreenController = GetComponent<Animator>();
	}

	/// <summary>
	/// Type 0 selects Rewards and type 1 selects Unlocks; any other value does nothing.
	/// </summary>
	public void PlayItem(int Type)
	{
		if (Type == 0)
		{
			AmountOfRewards = Rewards.Count;

			RewardCoroutine = PlayItemCoroutine(Type);

			StartCoroutine(RewardCoroutine);
		}
		else if (Type == 1)
		{
			AmountOfUnlocks = Unlocks.Count;

			UnlocksCoroutine = PlayItemCoroutine(Type);

			StartCoroutine(UnlocksCoroutine);
		}
	}

	IEnumerator PlayItemCoroutine(int TypeItem)
	{
		if (TypeItem == 0)
		{
			for (int i = 0; i < Rewards.Count; ++i)
			{
				Debug.Log(Rewards[i].GetBehaviour<SendMessageOnState>());

				Rewards[i].GetBehaviour<SendMessageOnState>().Target = gameObject;
				Rewards[i].SetTrigger(ItemsShow);
				yield return new WaitForSeconds(RewardInterval);
			}
		}
		else if (TypeItem == 1)
		{
			for (int i = 0; i < Unlocks.Count; ++i)
			{
				if (Unlocks[i].GetBehaviour<SendMessageOnState>().Target = gameObject)
				{
					Unlocks[i].SetTrigger(ItemsShow);
				}
				yield return new WaitForSeconds(RewardInterval);
			}
		}
	}

	public void FinishReward()
	{
		FinishItem(0);
	}

	public void FinishUnlock()
	{
		FinishItem(1);
	}

	public void FinishItem(int TypeOfItem)
	{
		if (TypeOfItem == 0)
		{
			AmountOfRewards--;

			// With an empty list the counter starts at 0, so the first finish call takes it to -1
			// and already fires NextString.
			if (AmountOfRewards <= 0)
			{
				ScreenController.SetTrigger(NextString);
			}
		}
		else if (TypeOfItem == 1)
		{
			AmountOfUnlocks--;

			if (AmountOfUnlocks <= 0)
			{
				ScreenController.SetTrigger(NextString);
			}
		}
	}
}
