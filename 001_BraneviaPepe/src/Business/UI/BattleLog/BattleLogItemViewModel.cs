/*
 * Shows one entry of the defense log in a scrolling list: who attacked which bank, the characters
 * on both sides, stars, trophies and the defender reward. SetData swaps the entry and resets the
 * local claimed flag only when a different object arrives; OnShow resolves services once and loads
 * the bindings. Update watches the row's position inside the parent vertical layout, toggles
 * ShowLogEntry and reloads the bindings when the row comes into view. ClaimDefenderReward marks
 * the reward claimed and, for competitive play entries, forwards the claim to BattleLogFacade.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.UI.BattleLog.Model;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.UI.Base;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.BattleLog
{
	public class BattleLogItemViewModel : ViewModel
	{
		#region Fields

		private DefenseLogItemModel _defenseLogItem;
		private AssetFacade _assets;
		private BankFacade _bank;
		private LocalizationService _locale;
		private BattleLogFacade _battleLog;
		/// <summary>
		/// Claim state for the current entry only; it survives reloads of the same object but is
		/// reset by SetData when the entry changes.
		/// </summary>
		private bool _rewardClaimed;

        private LayoutElement _itemLayout;
        private RectTransform _gridLayoutRectTransform;
        private RectTransform _ownRectTransform;

        /// <summary>
        /// Four item heights; rows farther than this from the top of the view are treated as not
        /// visible.
        /// </summary>
        private float _maxVisibleGridHeight;

        [UsedImplicitly]
		public PropertyBinding<int> RewardAmount;
		[UsedImplicitly]
		public PropertyBinding<int> AttackerLevel;
		[UsedImplicitly]
		public PropertyBinding<int> EarnedTrophies;
		[UsedImplicitly]
		public PropertyBinding<int> AttackerTrophies;
		[UsedImplicitly]
		public PropertyBinding<int> Stars;
		[UsedImplicitly]
		public PropertyBinding<Sprite> BankRegionIcon;
		[UsedImplicitly]
		public PropertyBinding<string> BankRegionName;
		[UsedImplicitly]
		public PropertyBinding<string> AttackerName;
		[UsedImplicitly]
		public PropertyBinding<GIModel> RewardGameItem;
		[UsedImplicitly]
		public PropertyBinding<bool> IsSpecialReward;
		[UsedImplicitly]
		public PropertyBinding<IEnumerable<PlayerCharacterSnapshot>> AttackerCharacterList;
		[UsedImplicitly]
		public PropertyBinding<IEnumerable<PlayerCharacterSnapshot>> DefenderCharacterList;
		[UsedImplicitly]
		public PropertyBinding<bool> ShowLogEntry;
		[UsedImplicitly]
		public PropertyBinding<bool> Claimed;

		#endregion

		#region Methods

		#region Public Methods

		public override void SetData(object data)
		{
			base.SetData(data);

			var newItem = data as DefenseLogItemModel;
			// Reference comparison: setting the same entry again keeps a claim made on it, while
			// any other entry, or null, starts unclaimed.
			if (!ReferenceEquals(_defenseLogItem, newItem))
			{
				_rewardClaimed = false;
			}
			_defenseLogItem = newItem;
        }

		#endregion

		#region Private Methods

        private void Start()
        {
            // The vertical layout parent is optional; without it, Update never toggles visibility.
            var verticalLayout = GetComponentInParent<VerticalLayoutGroup>();

            _gridLayoutRectTransform = verticalLayout == null ? null : verticalLayout.GetComponent<RectTransform>();
            _ownRectTransform = GetComponent<RectTransform>();
            _itemLayout = GetComponent<LayoutElement>();

            // With a preferred height of 100, the visible band is 400.
            _maxVisibleGridHeight = _itemLayout.preferredHeight * 4;
        }

		public override void OnShow()
		{
			if (_battleLog == null)
			{
				_assets = ServiceFactory.Instance.Resolve<AssetFacade>();
				_bank = ServiceFactory.Instance.Resolve<BankFacade>();
				_locale = ServiceFactory.Instance.Resolve<LocalizationService>();
				_battleLog = ServiceFactory.Instance.Resolve<BattleLogFacade>();
			}

			base.OnShow();

			LoadLogEntry();
		}


		private void LoadLogEntry()
		{
			// Nothing is bound until an entry has been set.
			if (_defenseLogItem == null) return;

			// The bank is looked up with the entry's BankId; its Name plus "_name" forms the
			// region localization key.
			var bank = _bank.GetBankByPlayerId(_defenseLogItem.BankId);

			// Load Defender
			BankRegionName.Value = _locale.Localize(bank.Name+"_name");
			BankRegionIcon.Value = _assets.GetGameItemSetupIconById(bank.RegionId, AssetFacade.EIconType.Small);
			DefenderCharacterList.Value = _defenseLogItem.DefenderCharacters;

			// Load Attacker
			AttackerLevel.Value = _defenseLogItem.AttackerLevel;
			AttackerName.Value = _defenseLogItem.AttackerName;
			AttackerCharacterList.Value = _defenseLogItem.AttackerCharacters;
			AttackerTrophies.Value = _defenseLogItem.AttackerTrophies;

			// Load Reward
			var drop = _defenseLogItem.DefenderRewards.First();
			IsSpecialReward.Value = drop.IsSpecialDrop;
			RewardAmount.Value = drop.Amount;
			var gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
			RewardGameItem.Value = gameItemFacade.GetGameItemById(drop.ItemId);

			Stars.Value = _defenseLogItem.NumberOfStars;
			EarnedTrophies.Value = _defenseLogItem.EarnedTrophies;
			// Each load restores the claimed state of the current entry, including reloads when the row scrolls
			// back into view.
			Claimed.Value = _rewardClaimed;
		}

        private void Update()
        {
            if (_gridLayoutRectTransform != null && _ownRectTransform != null)
            {
                // Sums the layout's and the row's anchored y to get the row's offset in view. A
                // row counts as visible when that offset is below its own height and the absolute
                // value of offset plus height is under _maxVisibleGridHeight. With height 100 and
                // band 400, offset -50 is visible (-150 < 0, |50| < 400), and offset -550 is not
                // (|-450| >= 400).
                var viewYCoord = _gridLayoutRectTransform.anchoredPosition.y + _ownRectTransform.anchoredPosition.y;
                var itemHeight = _itemLayout.preferredHeight;

                var value = viewYCoord - itemHeight < 0;
                var valid = value && Mathf.Abs(viewYCoord + itemHeight) < _maxVisibleGridHeight;

                // Bindings are written, and the entry reloaded, only when visibility changes, not
                // every frame.
                if (ShowLogEntry.Value != valid)
                {
                    ShowLogEntry.Value = valid;

                    if (valid)
                    {
                        LoadLogEntry();
                    }
                }
            }
        }

		#endregion

		#endregion

		#region Commands

		public void ClaimDefenderReward()
		{
			// The claim is recorded locally before the branch, so the row shows as claimed
			// whatever kind of entry it is.
			_rewardClaimed = true;
			Claimed.Value = true;

			if (_defenseLogItem.IsCompetitivePlay)
			{
				_battleLog.ClaimDefenderReward(_defenseLogItem.CompetitivePlayItem);
			}
            else if(_defenseLogItem.IsQuickPlay)
            {
                // Quick play entries are not claimed through the facade; only an error is logged.
                Debug.LogErrorFormat("Attempting to claim a quick play defender reward.\nPlayerItemQuickPlayDefenseLog info:\n- ItemId: '{0}'\n- PlayerItemId: {1}", 
                    _defenseLogItem.QuickPlayItem.ItemId, 
                    _defenseLogItem.QuickPlayItem.PlayerItemId);
            }
		}

		public void OnRewardClick()
		{
			// Passes the bound reward game item to the rewards popup.
			UIManager.Instance.ChangeState("INFO_REWARDS_POPUP", RewardGameItem.Value);
		}

		public void OnPlayerNamePressed()
		{
			string playerId = _defenseLogItem.AttackerPlayerId;
			// The profile opens only when the entry carries an attacker player id.
			if (!string.IsNullOrEmpty(playerId))
			{
				UIManager.Instance.ChangeState("PLAYER_PROFILE", playerId);
			}
		}
		#endregion
	}
}
