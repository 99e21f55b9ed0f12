/*
 * Presents one character mission, a player action, as an item in a list. SetData supplies the
 * mission, OnShow fills its name and time and starts a coroutine that gathers and sorts its reward
 * drops, and Update refreshes the countdown every frame. The button handlers start, speed up or
 * collect the action through the mission system and announce each click on the message router. A
 * MissionStarted message either hides this item, when it belongs to another action, or switches it
 * into the started state. MissionRewardItem carries one reward for display, and
 * CharacterMissionRewardComparer orders drops by item type, then by per-type rules, then by name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.UI.CharactersMission;
using Branevia.Pepe.Business.UI.UIMessages;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Mission;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.UI.Base;
using Branevia.UI.Base.Data;
using Branevia.Util;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CharacterMission
{
    public class CharacterMissionItemViewModel : ViewModel
    {
        private InventoryFacade _inventoryFacade;
        private CharacterAction _mission;
        private LocalizationService _locale;
        private MissionSystemFacade _missionSystem;
        private CharacterMissionRewardComparer _characterMissionRewardComparer;
        
        public PropertyBinding<string> GameItemName;
        public PropertyBinding<string> MissionName;
        public PropertyBinding<string> RewardsTitle;
        public PropertyBinding<string> Time;
        public PropertyBinding<bool> MissionActive;
        public PropertyBinding<int> SpeedUpGems;
        public PropertyBinding<bool> GoButtonEnabled;
        public PropertyBinding<bool> CanSpeedUp;
        public PropertyBinding<bool> SpeedUpEnabled;
        public PropertyBinding<bool> CanCollect;
        public PropertyBinding<bool> CollectEnabled;
        public PropertyBinding<int> PointsCost;
        public PropertyBinding<bool> FillTurns;
        public PropertyBinding<IEnumerable<MissionRewardItem>> RewardItems;
        public PropertyBinding<string> StartMissionButton;
        public PropertyBinding<string> SpeedUpButton;
        public PropertyBinding<string> CollectButton;
        /// <summary>
        /// Guards Initialize so that services are resolved once, whether the call comes from Awake
        /// or from the reward coroutine.
        /// </summary>
        private bool _isInitialized;

        /// <summary>
        /// Handle of the reward coroutine running on EventProxy, kept so it can be stopped on a new
        /// show or on disable; it is null when no coroutine runs.
        /// </summary>
        private Coroutine _updateCoroutine;
        
        protected override void Awake()
        {
            base.Awake();
            Initialize();
        }

        private void Initialize()
        {
            if (_isInitialized)
                return;

            _inventoryFacade  = Frictionless.ServiceFactory.Instance.Resolve<InventoryFacade>();
            _locale           = Frictionless.ServiceFactory.Instance.Resolve<LocalizationService>();
            _missionSystem    = Frictionless.ServiceFactory.Instance.Resolve<MissionSystemFacade>();
            
            _characterMissionRewardComparer = new CharacterMissionRewardComparer();

            _isInitialized = true;
        }
        
        /// <summary>
        /// Every enable resets the button flags and captions and subscribes to MissionStarted;
        /// OnDisable removes that subscription again.
        /// </summary>
        public void OnEnable()
        {
            GoButtonEnabled.Value   = true;
            SpeedUpEnabled.Value    = true;
            CollectEnabled.Value    = true;
            CanSpeedUp.Value        = false;
            CanCollect.Value        = false;

            RewardsTitle.Value      = _locale.Localize("ui_text_actions_pop_up_rewards_title");
            StartMissionButton.Value= _locale.Localize("ui_text_actions_pop_up_start_mission");
            SpeedUpButton.Value     = _locale.Localize("ui_text_actions_pop_up_speed_up");
            CollectButton.Value     = _locale.Localize("ui_text_actions_pop_up_collect");
            
            MessageRouter.AddListener<MissionStarted>(OnMissionStartSuccess);
        }

        private void OnMissionStartSuccess(MissionStarted obj)
        {
            // A started action with a different game item id hides this item's GameObject; a
            // matching id switches the item to the speed-up state.
            if (obj.StartedPlayerAction.GameItem.Id != _mission.CharacterPlayerAction.GameItem.Id)
            {
                gameObject.SetActive(false);
                return;
            }
            
            // The gem and points values are read from the stored action before it is replaced with
            // the started action carried by the message.
            SpeedUpGems.Value   = _mission.CharacterPlayerAction.SpeedUpGem;
            CanSpeedUp.Value    = true;
            CanCollect.Value    = false;
            // This is always true at this point, because CanSpeedUp was set just above.
            FillTurns.Value     = CanSpeedUp.Value || CanCollect.Value;
            PointsCost.Value    = _mission.CharacterPlayerAction.GameItem.ActionAllocationPointsCost;
            
            _mission.CharacterPlayerAction = obj.StartedPlayerAction;
        }

        public override void SetData(object data)
        {
            // Rewards and the active flag are cleared so a reused item shows nothing stale until
            // the coroutine fills them again. Data that is not a CharacterAction leaves _mission
            // null, and OnShow then returns early.
            RewardItems.Value   = null;
            MissionActive.Value = false;
            _mission = data as CharacterAction;
        }

        public void OnDisable()
        {
            if (_updateCoroutine != null)
            {
                EventProxy.StopCoroutine(_updateCoroutine);
                _updateCoroutine = null;
            }
            MessageRouter.RemoveListener<MissionStarted>(OnMissionStartSuccess);
        }

        public override void OnShow()
        {
            base.OnShow();

            if (_mission == null) return;
            UpdateItemInfo();
            // An earlier reward coroutine is stopped first so that it cannot overwrite the
            // bindings after this new run starts.
            if (_updateCoroutine != null)
            {
                EventProxy.StopCoroutine(_updateCoroutine);
            }
            
            _updateCoroutine = EventProxy.StartCoroutine(SetMissionInfo());
        }

        private void UpdateItemInfo()
        {
            CanSpeedUp.Value    = _mission.CharacterPlayerAction.Status == EMissionActionStatus.Started;
            CanCollect.Value    = _mission.CharacterPlayerAction.Status == EMissionActionStatus.Completed;
            
            // GameItemName holds the raw joined key, while MissionName localizes its lower-cased
            // form; for example, "Hero" and "Fish" give "Hero_Fish" and the lookup key
            // "hero_fish".
            GameItemName.Value = _mission.ItemName + "_" + _mission.CharacterPlayerAction.GameItem.Name;

            MissionName.Value = _locale.Localize((_mission.ItemName + "_" + _mission.CharacterPlayerAction.GameItem.Name).ToLower());

            UpdateTime();
        }

        public void Update()
        {
            if (_mission != null)
            {
                UpdateTime();
            }
        }

        /// <summary>
        /// For a started action it shows the remaining time, or an empty string at zero or below.
        /// For a completed action it shows "0s" and switches the buttons to collect. For any other
        /// status it shows the full duration.
        /// </summary>
        private void UpdateTime()
        {
            if (_mission.CharacterPlayerAction.Status == EMissionActionStatus.Started)
            {
                // The cast to int drops any fractional part of the remaining seconds.
                var remainingTimeInSecs = (int)_mission.CharacterPlayerAction.RemainingTimeInSecs;

                var t = remainingTimeInSecs > 0 ? TimeFormat.FormatTime(remainingTimeInSecs) : string.Empty;
                Time.Value = t;
                SpeedUpGems.Value = _mission.CharacterPlayerAction.SpeedUpGem;
            }
            else if (_mission.CharacterPlayerAction.Status == EMissionActionStatus.Completed)
            {
                Time.Value = "0s";
                
                // Because of this check, the buttons switch only when collect is not already
                // enabled, not on every frame.
                if (CanCollect.Value == false)
                {
                    CanSpeedUp.Value    = false;
                    CanCollect.Value    = true;
                }
            }
            else
            {
                Time.Value = TimeFormat.FormatTime((int)_mission.CharacterPlayerAction.DurationInSecs);
            }
        }

        private IEnumerator SetMissionInfo()
        {
            if (_mission == null)
            {
                MissionActive.Value = false;
                yield break;
            }
            // Items are staggered 0.3 s apart by their ActionIndex; for example, index 3 waits 0.9
            // s before building its rewards.
            yield return new WaitForSeconds(_mission.ActionIndex * 0.3f);

            // Initialize returns at once if it has already run. _mission is checked again because
            // SetData may have changed it during the wait.
            Initialize();
            if (_mission == null)
            {
                MissionActive.Value = false;
                yield break;
            }
            // The mission counts as active when the player's level meets or exceeds the level the
            // action requires.
            var active = _mission.CharacterPlayerAction.GameItem.RequiredPlayerLevel <= _inventoryFacade.PlayerExperience.Level;
            // Guaranteed drops come first, followed by possible drops deduplicated by game item
            // name. A frame is yielded between these steps to spread the work over several frames.
            var drops = _mission.CharacterPlayerAction.GameItem.RewardReference.GuaranteedItems.ToList();
            yield return null;
            drops.AddRange(EnumerableExtensionMethods.DistinctBy(_mission.CharacterPlayerAction.GameItem.RewardReference.PossibleItems, i => i.GetGameItem().Name));
            yield return null;
            // Sorting uses the comparer below, so the final order is set by type and per-type
            // rules, not by guaranteed versus possible.
            drops.Sort(_characterMissionRewardComparer);

            yield return null;

            var rewardItems = new List<MissionRewardItem>();
            foreach (var rewardDrop in drops)
            {
                // EvoLevel is always 0 here; IsCharacter is true only for character-piece items.
                rewardItems.Add(new MissionRewardItem
                {
                    EvoLevel = 0,
                    GameItemId = rewardDrop.GameItem.Id,
                    IsCharacter = rewardDrop.GameItem is GICharacterPiece,
                    IsSpecial = rewardDrop.IsSpecial
                });
                // One frame is yielded per reward, so a long reward list is built over as many
                // frames.
                yield return null;
            }
          
            MissionActive.Value     = active;
            RewardItems.Value       = rewardItems;
            SpeedUpGems.Value       = _mission.CharacterPlayerAction.SpeedUpGem;
            FillTurns.Value         = CanSpeedUp.Value || CanCollect.Value;
            PointsCost.Value        = _mission.CharacterPlayerAction.GameItem.ActionAllocationPointsCost;
            
            // Cleared so that OnShow and OnDisable see that no coroutine is running.
            _updateCoroutine = null;
        }
        
        [UsedImplicitly]
        private void OnActionFeedbackEnded(bool reverse)
        {
            // FillTurns is set to the opposite of the reverse flag.
            FillTurns.Value = !reverse;
        }

		private void UpdateInfo()
		{
		    EventProxy.Invoke(SetMissionInfo);
		}
        
        public void StartMission()
        {
            // The action starts only when its allocation cost fits the task system's available
            // slots. For example, a cost of 2 with 3 free slots starts it, while a cost of 4 with
            // 3 slots switches the UI to NOT_ENOUGH_ACTION_POINTS.
            if (_mission.CharacterPlayerAction.GameItem.ActionAllocationPointsCost <= Frictionless.ServiceFactory.Instance.Resolve<Gameplay.CharacterTasks.CharacterTaskSystem>().AvailableSlotsCount)
            {
                // The Go button is disabled at the end of the frame, after the start request and
                // the click message have been sent.
                EventProxy.InvokeLater( new WaitForEndOfFrame(), () => GoButtonEnabled.Value = false);
                Frictionless.ServiceFactory.Instance.Resolve<MissionSystemFacade>().StartPlayerAction(_mission.CharacterPlayerAction);

                MessageRouter.RaiseMessage(new MissionStartClickEvent { Mission = _mission });
            }
            else
            {
                UIManager.Instance.ChangeState("NOT_ENOUGH_ACTION_POINTS");
            }
        }
        
        public void SpeedUpMission()
        {
            if (_mission == null || _mission.CharacterPlayerAction.Status != EMissionActionStatus.Started)
            {
                return;
            }

            var result = _mission.CharacterPlayerAction.SpeedUp();
            // A successful speed-up turns FillTurns off and, one frame later, disables the
            // speed-up button; if it fails, both stay on.
            FillTurns.Value = !result;

            EventProxy.InvokeNextFrame(() => SpeedUpEnabled.Value = !result );

            MessageRouter.RaiseMessage(new MissionSpeedUpClickEvent {Mission = _mission, SpeedUp = result});
        }
        
        public void CollectReward()
        {
            if (_mission == null || _mission.CharacterPlayerAction.Status != EMissionActionStatus.Completed)
            {
                return;
            }
            
            // Both flags are turned off before the collect request, which prevents a second
            // collect from this item.
            FillTurns.Value     = false;
            CollectEnabled.Value= false;
            
            _missionSystem.CollectPlayerActionReward(_mission.CharacterPlayerAction);
            
            MessageRouter.RaiseMessage(new MissionCollectClickEvent { Mission = _mission });
        }
    }
    
    /// <summary>
    /// Display data for one reward entry, built by SetMissionInfo from a reward drop.
    /// </summary>
    public class MissionRewardItem
    {
        public string GameItemId;
        public int EvoLevel;
        public bool IsCharacter;
        public bool IsSpecial;
    }
    
    /// <summary>
    /// Orders reward drops by the position of the item's exact runtime type in _typeOrder. Drops of
    /// the same type are then ordered by that type's own rule, with names breaking ties.
    /// </summary>
    class CharacterMissionRewardComparer : IComparer<RewardDrop>
    {
        private readonly List<System.Type> _typeOrder;
        private readonly List<TokenBehaviour> _tokenOrder;
        private readonly List<Core.PepePlatform.Services.GameItem.EResourceQualifier> _characterPieceOrder;

        public CharacterMissionRewardComparer()
        {
            // Listed types sort in this order. Any type not listed, including a subclass, gets
            // index -1 from IndexOf and sorts before every listed type.
            _typeOrder = new List<System.Type>
            {
                typeof(GICurrency),
                typeof(GIToken),
                typeof(GICharacterPiece),
                typeof(GIMaterial),
                typeof(GIPotion),
                typeof(GIAccountExperience)
            };

            // Tokens whose behaviour is missing from this list get index -1 and sort before the
            // listed ones.
            _tokenOrder = new List<TokenBehaviour>
            {
                TokenBehaviour.PremiumSpinRefill,
                TokenBehaviour.SpinRefill,
                TokenBehaviour.PvP
            };
            
            _characterPieceOrder = new List<Core.PepePlatform.Services.GameItem.EResourceQualifier>
            {
                Core.PepePlatform.Services.GameItem.EResourceQualifier.VeryRare,
                Core.PepePlatform.Services.GameItem.EResourceQualifier.Rare,
                Core.PepePlatform.Services.GameItem.EResourceQualifier.Uncommon,
                Core.PepePlatform.Services.GameItem.EResourceQualifier.Common
            };
        }
        
        public int Compare(RewardDrop a, RewardDrop b)
        {
            var aOrderIndex = GetTypeOrderIndex(a);
            var bOrderIndex = GetTypeOrderIndex(b);

            if (aOrderIndex == bOrderIndex)
            {
                if (a.GameItem is GICurrency)
                {
                    var aBehaviour = ((GICurrency)a.GameItem).Behaviour;
                    var bBehaviour = ((GICurrency)b.GameItem).Behaviour;

                    if (aBehaviour == bBehaviour)
                        return string.Compare(a.GameItem.Name, b.GameItem.Name, System.StringComparison.OrdinalIgnoreCase);
                    // When the behaviours differ, a with behaviour value 0 sorts first; otherwise
                    // a is placed after b.
                    return (int) aBehaviour == 0 ? -1 : 1;
                }

                if (a.GameItem is GIToken)
                {
                    var aOrderTokenIndex = GetTokenOrderIndex(((GIToken) a.GameItem).Behaviour);
                    var bOrderTokenIndex = GetTokenOrderIndex(((GIToken) b.GameItem).Behaviour);

                    if (aOrderTokenIndex == bOrderTokenIndex)
                        return string.Compare(a.GameItem.Name, b.GameItem.Name, System.StringComparison.OrdinalIgnoreCase);
                    // Index difference; for example, PvP (2) against SpinRefill (1) gives 1, so
                    // the SpinRefill token comes first.
                    return aOrderTokenIndex - bOrderTokenIndex;
                }

                if (a.GameItem is GICharacterPiece)
                {
                    var aCharacterPieceOrderIndex = GetCharacterPieceOrderIndex(((GICharacterPiece)a.GameItem).Qualifier);
                    var bCharacterPieceOrderIndex = GetCharacterPieceOrderIndex(((GICharacterPiece)b.GameItem).Qualifier);

                    if (aCharacterPieceOrderIndex == bCharacterPieceOrderIndex)
                        return string.Compare(a.GameItem.Name, b.GameItem.Name, System.StringComparison.OrdinalIgnoreCase);
                    return aCharacterPieceOrderIndex - bCharacterPieceOrderIndex;
                }

                if (a.GameItem is GIMaterial)
                {
                    // Materials compare by name ordinally, so case matters here, unlike the
                    // currency, token and piece ties above.
                    return string.Compare(a.GameItem.Name, b.GameItem.Name, System.StringComparison.Ordinal);
                }
                if (a.GameItem is GIPotion)
                {
                    var aPotionExp = ((GIPotion)a.GameItem).ExperiencePoints;
                    var bPotionExp = ((GIPotion)b.GameItem).ExperiencePoints;
                    // Potions sort by ascending experience; for example, 50 against 100 gives -50,
                    // so the 50-point potion comes first.
                    return aPotionExp - bPotionExp;
                }
            }
            else
            {
                return aOrderIndex - bOrderIndex;
            }

            // Reached for equal types that have no rule of their own, such as account experience
            // or unlisted types, which fall back to an ordinal name comparison.
            return string.Compare(a.GameItem.Name, b.GameItem.Name, System.StringComparison.Ordinal);
        }

        private int GetTypeOrderIndex(RewardDrop drop)
        {
            var type = drop.GameItem.GetType();
            // IndexOf matches the exact Type object, so only the listed classes themselves get a
            // non-negative index.
            return _typeOrder.IndexOf(type);
        }

        private int GetTokenOrderIndex(TokenBehaviour tokenBehaviour)
        {
            return _tokenOrder.IndexOf(tokenBehaviour);
        }

        private int GetCharacterPieceOrderIndex(Core.PepePlatform.Services.GameItem.EResourceQualifier qualifier)
        {
            return _characterPieceOrder.IndexOf(qualifier);
        }
    }
}
