/*
 * Drives the alliance crate panel for one alliance live-ops event. SetData stores the player's
 * event item and its game item, then fills bindings from three sources: the player item (state,
 * timer, badge), the game item (description, tier keys) and the alliance's shared event record
 * (progress, crate, ranking). After setup, live-ops update messages rerun the player and shared
 * steps, and changes to the player's alliance items rerun only the shared step. The current reward
 * drives the crate title, icon and merged drop list, and Claim opens that crate before asking the
 * alliance facade to claim.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps.Alliance;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Business.UI.Common;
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
using Branevia.Pepe.Business.UI.Bank;
using Branevia.Messaging;
using Branevia.Pepe.Common.Util.UI;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.Alliance.Joined
{
    public class AllianceCrateActivityViewModel : ViewModel
    {
        public PropertyBinding<string> Title = new PropertyBinding<string>();
        public PropertyBinding<string> Description = new PropertyBinding<string>();
        public PropertyBinding<string> CrateTitle = new PropertyBinding<string>();
        public PropertyBinding<Sprite> RewardIcon = new PropertyBinding<Sprite>();
        public PropertyBinding<float> NormalizedActivityProgress = new PropertyBinding<float>();
        public PropertyBinding<string> ActivityProgressDescription = new PropertyBinding<string>();
        public PropertyBinding<IEnumerable<RewardDrop>> PossibleRewards = new PropertyBinding<IEnumerable<RewardDrop>>();
        public PropertyBinding<bool> CanClaim = new PropertyBinding<bool>();
        
        public PropertyBinding<bool> IsOnPreview = new PropertyBinding<bool>();
        public PropertyBinding<bool> IsOnStarted = new PropertyBinding<bool>();
        public PropertyBinding<bool> IsOnClaim = new PropertyBinding<bool>();
        public PropertyBinding<bool> IsOnEnd = new PropertyBinding<bool>();
        public PropertyBinding<bool> HasCrateEvent = new PropertyBinding<bool>();
        
        public PropertyBinding<List<PlayerScore>> Ranking = new PropertyBinding<List<PlayerScore>>();

        public PropertyBinding<int> Level = new PropertyBinding<int>();
        public PropertyBinding<int> NextLevel = new PropertyBinding<int>();
        public PropertyBinding<string> Time = new PropertyBinding<string>();
        public PropertyBinding<IEnumerable<string>> ClaimNotificationText = new PropertyBinding<IEnumerable<string>>();

        /// <summary>
        /// The alliance's record of this event, found in SetupSharedItemData by matching its
        /// EventId to the player item's ItemId; null when nothing matches.
        /// </summary>
        private SharedItemAllianceEvent _allianceEventSharedItem;
        private PlayerItemAllianceEvent _allianceEventPlayerItem;
        /// <summary>
        /// Its Rewards table maps score keys to the reward model of each tier, and the shared step
        /// indexes it with a tier's StartScore or EndScore.
        /// </summary>
        private GIAllianceEvent _allianceEventGameItem;
        /// <summary>
        /// Live list of the player's alliance items; only index 0 is read, and its changes call
        /// OnPlayerItemAllianceUpdated. StartUpAllianceList enables it and OnHide disables it.
        /// </summary>
        private UpToDatePlayerItemTypeList<PlayerItemAlliance> _playerAlliances;
        /// <summary>
        /// Compared by reference in SetupSharedItemData, so the crate title, icon and drop list
        /// reload only when the tier's reward model changes.
        /// </summary>
        private GIModel _currentReward;
        /// <summary>
        /// Last state applied to the state bindings; while it is Unknown, the next
        /// SetupPlayerItemData applies the item's state regardless.
        /// </summary>
        private ELiveOpsEventState _currentState;
        /// <summary>
        /// Score keys copied from the game item's Rewards, handed to the alliance facade to work
        /// out the current tier.
        /// </summary>
        private List<int> _tierList;

        /// <summary>
        /// Optional; when assigned it is toggled off and on one frame after a state change or
        /// enabling, so the layout is recalculated for the new content.
        /// </summary>
        [SerializeField]
        private LayoutGroup LayoutGroup;

        private LocalizationService _locale;
        /// <summary>
        /// Stays null until Initialize resolves it, and UpdateTime shows an empty timer until then.
        /// </summary>
        private LiveOpsEventFacade _liveOpsFacade;

        /// <summary>
        /// Runs on every SetData with an item; the listener is removed before it is added, so
        /// only one stays registered and OnHide removes it.
        /// </summary>
        private void Initialize()
        {
            if (_allianceEventPlayerItem == null)
                return;
            
            base.OnShow();
            HasCrateEvent.Value = true;

            _locale = ServiceFactory.Instance.Resolve<LocalizationService>();
            _liveOpsFacade = ServiceFactory.Instance.Resolve<LiveOpsEventFacade>();
            StartUpAllianceList();

            MessageRouter.RemoveListener<LiveOpsEventsUpdatedMessage>(OnLiveOpsEventsUpdated);
            MessageRouter.AddListener<LiveOpsEventsUpdatedMessage>(OnLiveOpsEventsUpdated);
        }

        private void StartUpAllianceList()
        {
            // The first call builds the list from the inventory's alliance items, cast to
            // PlayerItemAlliance; later calls, including the second one SetData makes, only
            // re-enable it.
            if (_playerAlliances == null)
            {
                _playerAlliances = new UpToDatePlayerItemTypeList<PlayerItemAlliance>(
                ServiceFactory.Instance.Resolve<InventoryFacade>().GetItemsByType(EPlayerItemType.Alliance)
                              .ConvertAll(item => item as PlayerItemAlliance), OnPlayerItemAllianceUpdated, true);
            }
            else
            {
                _playerAlliances.SetEnabled(true);
            }
        }

        public override void OnHide()
        {
            // Matches Initialize's early return: without an event item nothing was registered, so
            // there is nothing to disable.
            if (_allianceEventPlayerItem == null)
                return;
            
            // Stops alliance and live-ops updates while hidden; Initialize re-adds both on the
            // next SetData.
            _playerAlliances.SetEnabled(false);
            MessageRouter.RemoveListener<LiveOpsEventsUpdatedMessage>(OnLiveOpsEventsUpdated);
            base.OnHide();
        }
        
        private void OnLiveOpsEventsUpdated(LiveOpsEventsUpdatedMessage obj)
        {
            // The player step runs first because it refreshes _currentState, which the shared step
            // reads to choose the reward key, level and claim flag.
            SetupPlayerItemData();
            SetupSharedItemData();
        }

        private void OnPlayerItemAllianceUpdated()
        {
            // Only the alliance side changed, so only progress, crate and ranking are rebuilt.
            SetupSharedItemData();
        }

        public override void SetData(object data)
        {
            // Other data types leave the stored item in place, so a later call without an event
            // keeps showing the previous one.
            if (data is PlayerItemAllianceEvent)
            {
                _allianceEventPlayerItem = (PlayerItemAllianceEvent) data;
            }
            
            if (_allianceEventPlayerItem == null)
            {
                HasCrateEvent.Value = false;
                return;
            }

            _allianceEventGameItem = _allianceEventPlayerItem.GetGameItem<GIAllianceEvent>();
            Initialize();
            StartUpAllianceList();
            SetupPlayerItemData();
            // Has to run before SetupSharedItemData, which needs the _tierList filled here.
            SetupGameItemData();
            SetupSharedItemData();
        }

        private void SetupPlayerItemData()
        {
            if (_allianceEventPlayerItem == null)
                return;
            
            var playerItemState = _allianceEventPlayerItem.GetCurrentState();
            // Bindings and layout are refreshed only on a state change, or on the first pass while
            // _currentState is still Unknown.
            if (_currentState == ELiveOpsEventState.Unknown || playerItemState != _currentState)
            {
                _currentState = playerItemState;
                UpdateStateBindings();
                // The layout rebuild runs a frame later, after the state bindings just set have
                // taken effect.
                EventProxy.StartCoroutine(RefreshLayoutGroupNextFrame());
            }
            
            // An ended event hides the panel and skips the timer and badge updates.
            if (_currentState == ELiveOpsEventState.End)
            {
                if (gameObject.activeSelf)
                    gameObject.SetActive(false);
                return;
            }
            
            if (!gameObject.activeSelf)
                gameObject.SetActive(true);

            UpdateTime();
            // Reads the badge manager's value for this event's ItemId, then formats it for the
            // claim notification text.
            var unclaimedRewards = NotificationBadgeManager.Instance.GetNotificationValue<AllianceEventNotificationBadgeNode>(_allianceEventPlayerItem.ItemId, false);
            ClaimNotificationText.Value = InGameNotificationUtils.FormatSingle(unclaimedRewards);
        }

        private void OnEnable()
        {
            EventProxy.StartCoroutine(RefreshLayoutGroupNextFrame());
        }

        private IEnumerator RefreshLayoutGroupNextFrame()
        {
            yield return null;
            
            if(LayoutGroup != null)
            {
                // Disabling and re-enabling the group marks its layout dirty, so child positions
                // are recalculated.
                LayoutGroup.enabled = false;
                LayoutGroup.enabled = true;
            }
        }

        private void UpdateStateBindings()
        {
            var isPreview = false;
            var isStarted = false;
            var isClaim = false;
            var isEnd = false;

            // States outside these four, such as Unknown, leave all four flags false; otherwise
            // exactly one flag is true.
            switch (_currentState)
            {
                case ELiveOpsEventState.Preview: isPreview = true; break;
                case ELiveOpsEventState.Started: isStarted = true; break;
                case ELiveOpsEventState.Claim: isClaim = true; break;
                case ELiveOpsEventState.End: isEnd = true; break;
            }

            IsOnPreview.Value = isPreview;
            IsOnStarted.Value = isStarted;
            IsOnClaim.Value = isClaim;
            IsOnEnd.Value = isEnd;
        }

        private void SetupGameItemData()
        {
            Title.Value = "alliance_alliance_crate";
            Description.Value = _allianceEventGameItem.Description;
            
            // Each key is a score threshold that indexes Rewards; the list follows the key order
            // of the Rewards collection.
            _tierList = new List<int>(_allianceEventGameItem.Rewards.Keys);
        }

        private void SetupSharedItemData()
        {
            // Needs at least one alliance; only the first one's events and players are used below.
            if (_playerAlliances.Count == 0)
                return;  
            
            if (_allianceEventPlayerItem == null)
                return;
            
            // Reset before the search so a record from an earlier pass is not reused when no event
            // matches now.
            _allianceEventSharedItem = null;

            for (var i = 0; i < _playerAlliances[0].Events.Count; i++)
            {
                var sharedItemAllianceEvent = _playerAlliances[0].Events[i];
                if (sharedItemAllianceEvent.EventId != _allianceEventPlayerItem.ItemId)
                    continue;

                _allianceEventSharedItem = sharedItemAllianceEvent;
                break;
            }

            if (_allianceEventSharedItem == null)
            {
                // With no shared record yet, a preview shows the last entry of Rewards as its
                // crate; any other state hides the panel.
                if (_allianceEventPlayerItem.GetCurrentState() == ELiveOpsEventState.Preview)
                {
                    var items = new List<GIModel>(_allianceEventGameItem.Rewards.Values);
                    _currentReward = items[items.Count - 1];
                    UpdateCrateData();
                }
                else
                {
                    gameObject.SetActive(false);
                }
             
                return;
            }
            
            var allianceFacade = ServiceFactory.Instance.Resolve<AllianceFacade>();
            AllianceEventRewardTier reward = allianceFacade.GetCurrentAllianceEventRewardTier(_allianceEventSharedItem, _tierList);
            // In Claim with a reached tier the crate comes from the tier's StartScore, otherwise
            // from its EndScore: tier Level 2 in Claim uses StartScore, Level 2 in Started uses
            // EndScore, and Level 0 in Claim uses EndScore.
            int rewardKey = reward.Level > 0 && _currentState == ELiveOpsEventState.Claim ? reward.StartScore : reward.EndScore;
            GIModel newReward = _allianceEventGameItem.Rewards[rewardKey];
            
            if (newReward != _currentReward)
            {
                _currentReward = newReward;
                UpdateCrateData();
            }
            
            NormalizedActivityProgress.Value = reward.GetNormalizedProgress();
            // Raw score against the tier's EndScore, for example 40/100.
            ActivityProgressDescription.Value = $"{reward.CurrentScore}/{reward.EndScore}";
            // In Claim the shown level drops by one, so tier Level 3 shows 2; NextLevel stays at
            // Level on the last tier, so a last tier of 5 shows 5 rather than 6.
            Level.Value = reward.Level > 0 && _currentState == ELiveOpsEventState.Claim ? reward.Level - 1 : reward.Level;
            NextLevel.Value = reward.IsLastTier ? reward.Level : reward.Level + 1;
            // Claiming needs both the Claim state and a tier above 0.
            CanClaim.Value = _currentState == ELiveOpsEventState.Claim && reward.Level > 0;

            // Reuses the bound list: the facade clears and refills it through ref, and assigning
            // it back pushes the update.
            var ranking = Ranking.Value;
            if (ranking != null)
                ranking.Clear();
            else
                ranking = new List<PlayerScore>();
            
            allianceFacade.GetAllianceEventRankList(_allianceEventSharedItem, _playerAlliances[0], ref ranking);
            Ranking.Value = ranking;
        }

        private void UpdateCrateData()
        {
            // Rewards that are not crates leave the crate title, icon and drop list unchanged.
            var crate = _currentReward as GICrate;
            if (crate != null)
            {
                CrateTitle.Value = crate.Name;
                
                // The icon arrives asynchronously through OnCrateLoaded, so RewardIcon can lag
                // behind CrateTitle.
                ServiceFactory.Instance.Resolve<AssetFacade>().GetAssetFromAssetMapByType(crate.Name, crate.AssetsMap, OnCrateLoaded, EAssetType.Icon);
                
                // Prepare list of possible rewards.
                if (crate.RewardReference == null)
                {
                    // Title and icon were already updated above; only PossibleRewards keeps its
                    // previous value.
                    Debug.LogError("alliance crate.RewardReference == null");
                    return;
                }

                // Keyed by ItemId so each item appears once; guaranteed items go in first, and a
                // repeated guaranteed ItemId keeps its first entry.
                var possibleRewards = new Dictionary<string, RewardDrop>();
                for (int i = 0; i < crate.RewardReference.GuaranteedItems.Length; i++)
                {
                    var guaranteedReward = crate.RewardReference.GuaranteedItems[i];
                    if (possibleRewards.ContainsKey(guaranteedReward.ItemId))
                        continue;
      
                    possibleRewards.Add(guaranteedReward.ItemId, new RewardDrop { ItemId = guaranteedReward.ItemId, Min = guaranteedReward.Min, Max = guaranteedReward.Max, IsSpecial = guaranteedReward.IsSpecial });
                }

                for (int i = 0; i < crate.RewardReference.PossibleItems.Length; i++)
                {
                    var reward = crate.RewardReference.PossibleItems[i];
                    RewardDrop sameItemInGauranteedRewards;

                    // A possible drop that matches a guaranteed one widens the range: the lowest
                    // Min wins and the Max values add up. For example, guaranteed 2–5 plus
                    // possible 1–3 gives 1–8. This writes into the list's copy of the RewardDrop,
                    // so the crate definition keeps its own range.
                    if (possibleRewards.TryGetValue(reward.ItemId, out sameItemInGauranteedRewards))
                    {
                        if (sameItemInGauranteedRewards.Min > reward.Min)
                            sameItemInGauranteedRewards.Min = reward.Min;
                        
                        sameItemInGauranteedRewards.Max += reward.Max;
                    }
                    else
                    {
                        possibleRewards.Add(reward.ItemId, new RewardDrop { ItemId = reward.ItemId, Min = reward.Min, Max = reward.Max, IsSpecial = reward.IsSpecial });
                    }
                }
                
                // Guaranteed items and possible items with new ItemIds, taken from the
                // dictionary's values.
                PossibleRewards.Value = possibleRewards.Values;
            }
        }

        private void OnCrateLoaded(IAssetHandle obj)
        {
            var assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();

            var sprite = assetFacade.GetSpriteFromAssetHandle(obj);
            // The sprite taken from the handle goes through the facade's SafeLoadCrateSprite
            // before it is bound.
            RewardIcon.Value = assetFacade.SafeLoadCrateSprite(sprite);
        }

        private void UpdateTime()
        {
            // Time left until the event's next state change, formatted with the localization
            // service.
            Time.Value = _liveOpsFacade != null
                ? TimeFormat.FormatTime(_liveOpsFacade.GetTimeRemainingToChangeState(_allianceEventPlayerItem), _locale)
                : string.Empty;
        }

        public void ShowAllianceActivityDetails()
        {
            if (_allianceEventPlayerItem == null)
                return;

            var infoButtonFacade = ServiceFactory.Instance.Resolve<InfoButtonFacade>();
            // Passes Claim as the popup's callback, so the popup can trigger the same claim.
            infoButtonFacade.ShowInfoPopup(_allianceEventPlayerItem, Claim);
        }

        public void Claim()
        {
            if (_currentReward is GICrate)
            {
                // The crate popup opens with IsOpening set before the claim request; rewards that
                // are not crates are claimed without a popup.
                UIManager.Instance.ChangeState("CRATES_POPUP", false,
                    new OpenCrateContextData{CrateItem = _currentReward as GICrate, IsOpening = true});
            }

            var allianceFacade = ServiceFactory.Instance.Resolve<AllianceFacade>();
            allianceFacade.ClaimReward(_allianceEventPlayerItem);
        }

        [UsedImplicitly]
        private void LateUpdate()
        {
            // Refreshes the timer every frame once SetData has stored an event item and run
            // Initialize.
            if (_allianceEventPlayerItem == null)
                return;
            
            UpdateTime();
        }
    }
}
