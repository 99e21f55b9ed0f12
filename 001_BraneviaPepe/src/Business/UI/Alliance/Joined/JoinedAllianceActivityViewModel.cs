/*
 * Drives one alliance event panel from three sources: the player's event item, its game item and
 * the first alliance's shared record for that event. The player item gives the event state, the
 * countdown and the badge count. The game item gives the description and the reward table keyed by
 * score. The shared record gives progress, levels and the ranking. OnShow resolves services,
 * enables a self-updating alliance list whose changes rerun the shared setup, and subscribes to
 * live-ops updates, which rerun the player and shared setup. OnHide undoes both. SetData must
 * supply the event item first, since the setup steps return early while it is null.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps.Alliance;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Business.UI.Bank;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.LiveOps;
using Branevia.UI.Base;
using Branevia.Util;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.Alliance.Joined
{
    public class JoinedAllianceActivityViewModel : ViewModel
    {

        public PropertyBinding<string> Title;
        public PropertyBinding<string> Description;
        public PropertyBinding<string> CrateTitle;
        public PropertyBinding<Sprite> RewardIcon;
        public PropertyBinding<float> NormalizedActivityProgress;
        public PropertyBinding<string> ActivityProgressDescription;
        public PropertyBinding<IEnumerable<RewardDrop>> PossibleRewards;
        public PropertyBinding<bool> CanClaim;
        public PropertyBinding<bool> IsOnPreview;
        public PropertyBinding<bool> IsOnStarted;
        public PropertyBinding<bool> IsOnClaim;
        public PropertyBinding<bool> IsOnEnd;

        public PropertyBinding<List<PlayerScore>> Ranking;

        public PropertyBinding<int> Level;
        public PropertyBinding<int> NextLevel;

        public PropertyBinding<string> Time;
        public PropertyBinding<IEnumerable<string>> ClaimNotificationText;

        private SharedItemAllianceEvent _allianceEventSharedItem;
        private PlayerItemAllianceEvent _allianceEventPlayerItem;
        private GIAllianceEvent _allianceEventGameItem;
        private UpToDatePlayerItemTypeList<PlayerItemAlliance> _playerAlliances;
        /// <summary>
        /// Reward shown last; it is compared by reference so crate data reloads only when the
        /// chosen reward object changes.
        /// </summary>
        private GIModel _currentReward;
        /// <summary>
        /// The default zero value stands for no state seen yet, which forces the first setup to
        /// push state bindings.
        /// </summary>
        private ELiveOpsEventState _currentState;
        /// <summary>
        /// Score thresholds taken from the reward table's keys, in its key enumeration order, and
        /// handed to the facade to find the current tier.
        /// </summary>
        private List<int> _tierList;
        [SerializeField]
        private LayoutGroup LayoutGroup;
        private LocalizationService _locale;
        private LiveOpsEventFacade _liveOpsFacade;

        public override void OnShow()
        {
            base.OnShow();
            _locale = ServiceFactory.Instance.Resolve<LocalizationService>();
            _liveOpsFacade = ServiceFactory.Instance.Resolve<LiveOpsEventFacade>();
            StartUpAllianceList();
            MessageRouter.AddListener<LiveOpsEventsUpdatedMessage>(OnLiveOpsEventsUpdated);
        }

        /// <summary>
        /// The first call builds the list, casting every Alliance inventory item to
        /// PlayerItemAlliance. Later calls only re-enable the existing list. Both OnShow and
        /// SetData call it, so their order does not matter.
        /// </summary>
        private void StartUpAllianceList()
        {
            if (_playerAlliances == null)
            {
                _playerAlliances = new UpToDatePlayerItemTypeList<PlayerItemAlliance>(
                    ServiceFactory.Instance
                        .Resolve<InventoryFacade>()
                        .GetItemsByType(EPlayerItemType.Alliance)
                        .ConvertAll(item => item as PlayerItemAlliance),
                    OnPlayerItemAllianceUpdated, true);
            }
            else
            {
                _playerAlliances.SetEnabled(true);
            }
        }

        public override void OnHide()
        {
            // Disabling keeps the list object for the next OnShow but stops its update callback
            // while hidden.
            _playerAlliances.SetEnabled(false);
            MessageRouter.RemoveListener<LiveOpsEventsUpdatedMessage>(OnLiveOpsEventsUpdated);
            base.OnHide();
        }

        private void OnLiveOpsEventsUpdated(LiveOpsEventsUpdatedMessage obj)
        {
            SetupPlayerItemData();
            SetupSharedItemData();
        }

        private void OnPlayerItemAllianceUpdated()
        {
            SetupSharedItemData();
        }

        public override void SetData(object data)
        {
            // Data of any other type keeps the earlier event item, so such a call just refreshes
            // the same event.
            if (data is PlayerItemAllianceEvent)
            {
                _allianceEventPlayerItem = (PlayerItemAllianceEvent)data;
            }
            if (_allianceEventPlayerItem == null) return;
            _allianceEventGameItem = _allianceEventPlayerItem.GetGameItem<GIAllianceEvent>();
            StartUpAllianceList();
            SetupPlayerItemData();
            SetupGameItemData();
            SetupSharedItemData();
        }

        private void SetupPlayerItemData()
        {
            if (_allianceEventPlayerItem == null) return;

            var currentState = _allianceEventPlayerItem.GetCurrentState();
            // Bindings and the layout are refreshed only on the first call or on a state change,
            // not on every live-ops update.
            if (_currentState == 0 || currentState != _currentState)
            {
                _currentState = currentState;
                UpdateStateBindings();
                EventProxy.StartCoroutine(RefreshLayoutGroupNextFrame());
            }

            // An ended event hides the whole panel and skips the timer and badge. Any other state
            // shows it again, which also fires OnEnable.
            if (_currentState == ELiveOpsEventState.End)
            {
                if (gameObject.activeSelf)
                {
                    gameObject.SetActive(false);
                }
                return;
            } else
            {
                if (!gameObject.activeSelf)
                {
                    gameObject.SetActive(true);
                }
            }

            UpdateTime();

            // Badge count for this event's id, formatted into the claim notification text.
            var numReward = NotificationBadgeManager.Instance.GetNotificationValue<AllianceEventNotificationBadgeNode>(_allianceEventPlayerItem.ItemId, false);
            ClaimNotificationText.Value = InGameNotificationUtils.FormatSingle(numReward);
        }

        /// <summary>
        /// Each activation, including the reactivation in SetupPlayerItemData, schedules a layout
        /// rebuild.
        /// </summary>
        void OnEnable()
        {
            EventProxy.StartCoroutine(RefreshLayoutGroupNextFrame());
        }

        /// <summary>
        /// Waits one frame, then turns the layout group off and on to make it lay out its children
        /// again. A missing layout group is skipped.
        /// </summary>
        IEnumerator RefreshLayoutGroupNextFrame()
        {
            yield return null;
            if (LayoutGroup != null)
            {
                LayoutGroup.enabled = false;
                LayoutGroup.enabled = true;
            }
        }

        /// <summary>
        /// Exactly one flag is true for each of the four listed states; any other state value
        /// clears all four.
        /// </summary>
        private void UpdateStateBindings()
        {
            bool isOnPreview = false;
            bool isOnStarted = false;
            bool isOnClaim = false;
            bool isOnEnd = false;

            switch (_currentState)
            {
                case ELiveOpsEventState.Preview:
                    isOnPreview = true;
                    break;
                case ELiveOpsEventState.Started:
                    isOnStarted = true;
                    break;
                case ELiveOpsEventState.Claim:
                    isOnClaim = true;
                    break;
                case ELiveOpsEventState.End:
                    isOnEnd = true;
                    break;
            }

            IsOnPreview.Value = isOnPreview;
            IsOnStarted.Value = isOnStarted;
            IsOnClaim.Value = isOnClaim;
            IsOnEnd.Value = isOnEnd;
        }

        private void SetupGameItemData()
        {
            // Title is a fixed key, not taken from the game item.
            Title.Value = "alliance_alliance_crate";
            Description.Value = _allianceEventGameItem.Description;

            _tierList = new List<int>(_allianceEventGameItem.Rewards.Keys);
        }

        /// <summary>
        /// Only the first alliance in the list is read, and its event record is matched by EventId
        /// equal to the player item's ItemId.
        /// </summary>
        private void SetupSharedItemData()
        {
            if (_playerAlliances.Count == 0) return;
            if (_allianceEventPlayerItem == null) return;

            _allianceEventSharedItem = null;
            for (int i = 0; i < _playerAlliances[0].Events.Count; ++i)
            {
                var sharedItem = _playerAlliances[0].Events[i];
                if (sharedItem.EventId == _allianceEventPlayerItem.ItemId)
                {
                    _allianceEventSharedItem = sharedItem;
                    break;
                }
            }

            // With no shared record, a Preview event shows the last reward in the table's value
            // order as its crate. Any other state hides the panel.
            if (_allianceEventSharedItem == null)
            {
                if (_allianceEventPlayerItem.GetCurrentState() == ELiveOpsEventState.Preview)
                {
                    var values = new List<GIModel>(_allianceEventGameItem.Rewards.Values);
                    _currentReward = values[values.Count - 1];

                    UpdateCrateData();
                }
                else
                {
                    gameObject.SetActive(false);
                }
                return;
            }

            var allianceFacade = ServiceFactory.Instance.Resolve<AllianceFacade>();
            var rewardTier = allianceFacade.GetCurrentAllianceEventRewardTier(_allianceEventSharedItem, _tierList);
            // In Claim with a tier reached, the reward is looked up by the tier's StartScore,
            // otherwise by its EndScore. For example, a level 2 tier spanning 100 to 200 picks
            // Rewards[100] while claiming and Rewards[200] while started.
            var rewardScore = rewardTier.Level > 0 && _currentState == ELiveOpsEventState.Claim
                ? rewardTier.StartScore
                : rewardTier.EndScore;

            var reward = _allianceEventGameItem.Rewards[rewardScore];
            if (!ReferenceEquals(reward, _currentReward))
            {
                _currentReward = reward;
                UpdateCrateData();
            }

            NormalizedActivityProgress.Value = rewardTier.GetNormalizedProgress();
            ActivityProgressDescription.Value = $"{rewardTier.CurrentScore}/{rewardTier.EndScore}";

            // Claim with a reached tier shows the level below. For example, level 3 in Claim shows
            // Level 2 and NextLevel 4, unless it is the last tier, where NextLevel stays 3.
            Level.Value = rewardTier.Level > 0 && _currentState == ELiveOpsEventState.Claim
                ? rewardTier.Level - 1
                : rewardTier.Level;
            NextLevel.Value = rewardTier.IsLastTier ? rewardTier.Level : rewardTier.Level + 1;

            // Claiming needs both the Claim state and at least one tier reached.
            CanClaim.Value = _currentState == ELiveOpsEventState.Claim && rewardTier.Level > 0;

            // The bound list is reused after clearing and passed by ref. The result is assigned
            // back in case the facade swapped the list.
            var ranking = Ranking.Value;
            if (ranking == null)
            {
                ranking = new List<PlayerScore>();
            }
            else
            {
                ranking.Clear();
            }
            allianceFacade.GetAllianceEventRankList(_allianceEventSharedItem, _playerAlliances[0], ref ranking);
            Ranking.Value = ranking;
        }

        /// <summary>
        /// Acts only when the reward is a GICrate. It sets the title and requests the icon, which
        /// OnCrateLoaded applies later. It then merges guaranteed and possible drops into one entry
        /// per item id. A null RewardReference logs an error and leaves PossibleRewards unchanged.
        /// </summary>
        private void UpdateCrateData()
        {
            var crate = _currentReward as GICrate;
            if (crate != null)
            {
                CrateTitle.Value = crate.Name;
                ServiceFactory.Instance.Resolve<AssetFacade>().GetAssetFromAssetMapByType(crate.Name, crate.AssetsMap, OnCrateLoaded, EAssetType.Icon);

                if (crate.RewardReference == null)
                {
                    Debug.LogError("alliance crate.RewardReference == null");
                    return;
                }
                Dictionary<string, RewardDrop> rewardDrops = new Dictionary<string, RewardDrop>();

                for (int i = 0; i < crate.RewardReference.GuaranteedItems.Length; i++)
                {
                    RewardDrop reward = crate.RewardReference.GuaranteedItems[i];

                    // Among guaranteed drops, the first entry for an id is kept and later repeats
                    // are ignored.
                    if (rewardDrops.ContainsKey(reward.ItemId))
                        continue;

                    rewardDrops.Add(reward.ItemId, new RewardDrop { ItemId = reward.ItemId, Min = reward.Min, Max = reward.Max, IsSpecial = reward.IsSpecial });
                }
                for (int i = 0; i < crate.RewardReference.PossibleItems.Length; i++)
                {
                    RewardDrop possibleReward = crate.RewardReference.PossibleItems[i];
                    // When a possible item repeats an id, its Min lowers the stored Min and its
                    // Max adds to the stored Max. For example, guaranteed 2–3 plus possible 1–4
                    // gives 1–7. The stored entry is a copy, changed in place, so the crate's own
                    // drops keep their ranges.
                    if (rewardDrops.TryGetValue(possibleReward.ItemId, out var rewardDrop))
                    {
                        if (possibleReward.Min < rewardDrop.Min)
                            rewardDrop.Min = possibleReward.Min;

                        rewardDrop.Max += possibleReward.Max;
                    }
                    else
                    {
                        rewardDrops.Add(possibleReward.ItemId, new RewardDrop { ItemId = possibleReward.ItemId, Min = possibleReward.Min, Max = possibleReward.Max, IsSpecial = possibleReward.IsSpecial });
                    }
                }
                // The binding gets the value collection of this new dictionary, so each crate
                // change replaces it.
                PossibleRewards.Value = rewardDrops.Values;
            }
        }

        private void OnCrateLoaded(IAssetHandle obj)
        {
            var assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
            var chestIcon = assetFacade.GetSpriteFromAssetHandle(obj);
            RewardIcon.Value = assetFacade.SafeLoadCrateSprite(chestIcon);
        }

        private void UpdateTime()
        {
            // Without the live-ops facade, the time text is empty.
            Time.Value = null == _liveOpsFacade
                ? string.Empty
                : TimeFormat.FormatTime(_liveOpsFacade.GetTimeRemainingToChangeState(_allianceEventPlayerItem), _locale);
        }

        public void ShowAllianceActivityDetails()
        {
            if (_allianceEventPlayerItem == null) return;
            // The info popup receives Claim as its action callback.
            ServiceFactory.Instance.Resolve<InfoButtonFacade>().ShowInfoPopup(_allianceEventPlayerItem, Claim);
        }

        /// <summary>
        /// Opens the crate popup only for crate rewards, then asks the facade to claim in every
        /// case, using the reward shown last.
        /// </summary>
        public void Claim()
        {
            var crate = _currentReward as GICrate;
            if (crate != null)
            {
                UIManager.Instance.ChangeState("CRATES_POPUP", false, new OpenCrateContextData
                {
                    CrateItem = crate,
                    IsOpening = true
                });
            }
            ServiceFactory.Instance.Resolve<AllianceFacade>().ClaimReward(_allianceEventPlayerItem);
        }

        /// <summary>
        /// Refreshes the countdown every frame once an event item has been set.
        /// </summary>
        [UsedImplicitly]
        private void LateUpdate()
        {
            if (_allianceEventPlayerItem == null) return;
            UpdateTime();
        }

    }

}
