/*
 * Shows the rewards from one store purchase and reveals them one at a time. SetData only stores
 * the purchase group; ResetData and OnShow call TryShowRewards, which fills the bindings and
 * starts RevealCR. Characters go to either the single or the multiple list, and materials pass
 * through RewardInjection first. RevealCR waits, then reveals each character and then each
 * material, and each wait can be cut short by OnSkip or a background click message. It ends by
 * firing the continue trigger on the Animator, while OnHide removes the listener, turns skipping
 * off and clears the lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.UI.Rewards;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.Store;
using Branevia.UI.Base;
using Branevia.Util;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.Store.V2
{
	public class StorePurchasedItemGroupViewModel : ViewModel
	{
		public PropertyBinding<string> ProductName;

		public PropertyBinding<bool> HasSingleCharacterReward;

		public PropertyBinding<bool> HasMultipleCharacterReward;

		public PropertyBinding<bool> HasOtherRewards;

		public PropertyBinding<List<StorePurchasedCharacterData>> SingleCharacterReward;

		public PropertyBinding<List<StorePurchasedCharacterData>> MultipleCharacterReward;

		public PropertyBinding<GridLayoutGroup.Constraint> MultipleCharacterGridConstraint;

		public PropertyBinding<int> MultipleCharacterGridConstraintCount;

		public PropertyBinding<List<StorePurchasedMaterialData>> OtherRewards;

		public PropertyBinding<GridLayoutGroup.Constraint> OtherRewardsGridConstraint;

		public PropertyBinding<int> OtherRewardsGridConstraintCount;

		[SerializeField]
		[UsedImplicitly]
		private Transform _tazoLookupTransform;

		[SerializeField]
		[UsedImplicitly]
		private float _delayBeforeAnyReveals = 0.5f;

		[SerializeField]
		[UsedImplicitly]
		private float _delayBetweenCharacterReveals = 0.75f;

		[SerializeField]
		[UsedImplicitly]
		private float _delayBetweenMaterialReveals = 0.5f;

		[SerializeField]
		[UsedImplicitly]
		private string _continueTriggerName = "continue";

		private readonly LazyObject<Animator> _animator;

		private bool _skip;

		private StorePurchasedItemGroupData _purchasedItems;

		public PropertyBinding<bool> ComingFromStore;

		private RewardInjection _rewardInjection;

		private bool _canSkip;

		private LocalizationService _localizationService;

		protected StorePurchasedItemGroupViewModel()
		{
			// The lists are created up front so RevealCR can read Count even when
			// SetCharactersRewards or SetMaterialsRewards leaves a list unassigned for an empty
			// reward kind.
			SingleCharacterReward.Value = new List<StorePurchasedCharacterData>(1);
			MultipleCharacterReward.Value = new List<StorePurchasedCharacterData>(10);
			OtherRewards.Value = new List<StorePurchasedMaterialData>(10);
			// The Animator is looked up with GetComponent only the first time Value is read.
			_animator = new LazyObject<Animator>(GetComponent<Animator>);
		}

		public override void SetData(object data)
		{
			// A value of another type becomes null, and TryShowRewards then does nothing.
			_purchasedItems = (data as StorePurchasedItemGroupData);
		}

		public void SetProductName(string name)
		{
			ProductName.Value = name;
		}

		public override void ResetData(object data)
		{
			_purchasedItems = (data as StorePurchasedItemGroupData);
			TryShowRewards();
		}

		public override void OnShow()
		{
			base.OnShow();
			MessageRouter.AddListener<RewardScreenBackgroundClickMessage>(OnSkip);
			// ComingFromStore is false when any current UI state is exactly "CAMPAIGN" or
			// "DAILY_CHALLENGES", and true otherwise.
			ComingFromStore.Value = !UIManager.Instance.CurrentStates.Exists((string state) => string.Equals("CAMPAIGN", state) || string.Equals("DAILY_CHALLENGES", state));
			TryShowRewards();
		}

		public override void OnHide()
		{
			MessageRouter.RemoveListener<RewardScreenBackgroundClickMessage>(OnSkip);
			_canSkip = false;
			SingleCharacterReward.Value.Clear();
			MultipleCharacterReward.Value.Clear();
			OtherRewards.Value.Clear();
			base.OnHide();
		}

		private void TryShowRewards()
		{
			if (_purchasedItems == null)
			{
				return;
			}
			// Skipping is enabled before the coroutine starts, so clicks during the reveal count;
			// OnHide turns it off again.
			_canSkip = true;
			SetPurchasedItemsFields();
			StartCoroutine(RevealCR());
		}

		public void OnContinueClick()
		{
			UIManager.Instance.DisableLayer(1);
		}

		public void OnSkip()
		{
			// Clicks only set the flag while _canSkip is true, so clicks after OnHide are ignored.
			_skip = _canSkip;
		}

		private void OnSkip(RewardScreenBackgroundClickMessage message)
		{
			OnSkip();
		}

		private void SetPurchasedItemsFields()
		{
			if (_purchasedItems == null)
			{
				return;
			}
			ProductName.Value = _purchasedItems.PurchasedItemName;
			SetCharactersRewards(_purchasedItems.Characters);
			// The injection service is resolved on first use and cached for later purchases.
			if (_rewardInjection == null)
			{
				_rewardInjection = ServiceFactory.Instance.Resolve<RewardInjection>();
			}
			// Materials are bound as returned by GetUpdatedRewards for this RewardId, not as
			// stored in the purchase data.
			SetMaterialsRewards(_rewardInjection.GetUpdatedRewards(_purchasedItems.RewardId, _purchasedItems.Materials));
		}

		private void SetMaterialsRewards(List<StorePurchasedMaterialData> list)
		{
			// When there are no materials, OtherRewards keeps its current list, which OnHide has
			// cleared.
			HasOtherRewards.Value = (list != null && list.Count > 0);
			if (HasOtherRewards.Value)
			{
				OtherRewardsGridConstraint.Value = GridLayoutGroup.Constraint.FixedRowCount;
				// Eight or fewer materials fit in one row, for example 8 gives 1 row and 9 gives 2
				// rows.
				OtherRewardsGridConstraintCount.Value = ((list.Count <= 8) ? 1 : 2);
				OtherRewards.Value = list;
			}
		}

		private void SetCharactersRewards(List<StorePurchasedCharacterData> list)
		{
			if (list == null || list.Count == 0)
			{
				HasSingleCharacterReward.Value = false;
				HasMultipleCharacterReward.Value = false;
				return;
			}
			if (list.Count > 1)
			{
				HasSingleCharacterReward.Value = false;
				HasMultipleCharacterReward.Value = true;
				MultipleCharacterGridConstraint.Value = GridLayoutGroup.Constraint.FixedRowCount;
				// The count comes from _purchasedItems.Characters, the same list passed in as
				// list: 5 characters give 1 row, and 6 give 2 rows.
				MultipleCharacterGridConstraintCount.Value = ((_purchasedItems.Characters.Count <= 5) ? 1 : 2);
				MultipleCharacterReward.Value = _purchasedItems.Characters;
				return;
			}
			// Reached only when the list has exactly one entry.
			HasSingleCharacterReward.Value = true;
			HasMultipleCharacterReward.Value = false;
			SingleCharacterReward.Value = _purchasedItems.Characters;
		}

		private IEnumerator RevealCR()
		{
			yield return new WaitForSeconds(_delayBeforeAnyReveals);
			// Any skip flagged during the opening delay is discarded, so it cannot skip the first
			// item.
			_skip = false;
			// Items are revealed in a fixed order: single character, then multiple characters,
			// then materials.
			for (int i = 0; i < SingleCharacterReward.Value.Count; i++)
			{
				yield return HandleRevealAndSkip(SingleCharacterReward.Value[i], _delayBetweenCharacterReveals);
			}
			for (int j = 0; j < MultipleCharacterReward.Value.Count; j++)
			{
				yield return HandleRevealAndSkip(MultipleCharacterReward.Value[j], _delayBetweenCharacterReveals);
			}
			for (int k = 0; k < OtherRewards.Value.Count; k++)
			{
				yield return HandleRevealAndSkip(OtherRewards.Value[k], _delayBetweenMaterialReveals);
			}
			// Fires only after every item has been revealed or skipped.
			_animator.Value.SetTrigger(_continueTriggerName);
		}

		/// <summary>
		/// Raises the reveal event, then counts waitTime down by each frame's deltaTime. For
		/// example, 0.75 seconds at about 0.016 seconds per frame is about 47 frames. A skip ends
		/// the wait early and is consumed here, so one click skips only the item currently
		/// revealing and raises that item's OnSkip.
		/// </summary>
		private IEnumerator HandleRevealAndSkip(StorePurchasedCharacterData character, float waitTime)
		{
			character.OnCharacterRevealing(_tazoLookupTransform);
			while (waitTime > 0f && !_skip)
			{
				waitTime -= Time.deltaTime;
				yield return null;
			}
			if (_skip)
			{
				_skip = false;
				character.OnSkip();
			}
		}

		/// <summary>
		/// Does the same for a material, using its own reveal and skip events.
		/// </summary>
		private IEnumerator HandleRevealAndSkip(StorePurchasedMaterialData material, float waitTime)
		{
			material.OnMaterialRevealing();
			while (waitTime > 0f && !_skip)
			{
				waitTime -= Time.deltaTime;
				yield return null;
			}
			if (_skip)
			{
				_skip = false;
				material.OnSkip();
			}
		}
	}
}
