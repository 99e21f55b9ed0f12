/*
 * Fills the level-up popup from a LevelUpMessage. The item drops, after RewardInjection updates
 * them for the level_<level> reward id, are split by item type into a rewards list and an unlocks
 * list. The continue trigger is set once both lists are bound. OnShow clears both lists and shows
 * the top bar's player level plus one. Continue sends the PlayerLevelUp trigger event, makes the
 * queue ignore its next trigger and disables the popup layer. When a region was unlocked and the
 * UI is in HOME, it also moves to the city transition; OnHide resumes the queue.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.UI.Rewards;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.UI.Base;
using Frictionless;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Branevia.Pepe.Business.UI
{
    public class LevelUpPopupViewModel : ViewModel
    {
        /// <summary>
        /// Joined with the new level to form the reward id, so level 7 gives "level_7".
        /// </summary>
        private const string _levelUpRewardIdPrefix = "level_";

        private bool _unlockRegion;

        public PropertyBinding<string> Level;

        public PropertyBinding<IEnumerable<LevelUpRewardDrop>> LevelUpRewards;
        public PropertyBinding<IEnumerable<LevelUpRewardDrop>> LevelUpUnlocks;

        public PropertyBinding<bool> OnlyRewards;
        public PropertyBinding<bool> ContinueTrigger;
        public PropertyBinding<bool> TutorialPlayerLevelUpOkBinding;
        public PropertyBinding<bool> AdvanceTutorialStepBinding;

        private Rewards.RewardScreenBackgroundClickMessage _dismissTooltipMessage;

        private Animator _animator;

        /// <summary>
        /// Item types shown as unlocks; a Region among them also sets the flag that Continue checks
        /// for the city transition.
        /// </summary>
        private static readonly List<GameItemType> _unlockTypeFilter = new List<GameItemType>()
        {
            GameItemType.Region,
            GameItemType.AllianceUnlocker,
            GameItemType.CompetitivePlayUnlocker,
            GameItemType.BankUnlocker,
            GameItemType.SoloStarCrateUnlocker
        };

        /// <summary>
        /// The unlock types plus three building types. Items of any of these types stay out of the
        /// rewards list unless the action_points clause in UpdateLevelUpInformation lets them in.
        /// </summary>
        private readonly List<GameItemType> _rewardTypeFilterBlackList = new List<GameItemType>(_unlockTypeFilter)
        {
            GameItemType.Building,
            GameItemType.BuildingBank,
            GameItemType.BuildingHouse,
        };

        public override void OnUiInitialized()
        {
            base.OnUiInitialized();

            MessageRouter.AddListener<LevelUpMessage>(OnLevelUpMessageReceived);
            // Created once here and raised again on every scroll change.
            _dismissTooltipMessage = new RewardScreenBackgroundClickMessage();
        }

        public void OnDestroy()
        {
            MessageRouter.RemoveListener<LevelUpMessage>(OnLevelUpMessageReceived);
        }

        private void OnLevelUpMessageReceived(LevelUpMessage msg)
        {
            UpdateLevelUpInformation(msg);
        }

        #region Game Events
        public override void OnShow()
        {
            base.OnShow();
            _levelUpRewards.Clear();
            _levelUpUnlocks.Clear();

            _unlockRegion = false;
            var topBarFacade = ServiceFactory.Instance.Resolve<Core.PepePlatform.TopBar.TopBarPreviewFacade>();
            // Shows the top bar's player level plus one, so 4 displays "5".
            Level.Value = (topBarFacade.PlayerLevel + 1).ToString();

            // Listens only while the popup is shown; OnHide removes the listener.
            MessageRouter.AddListener<RewardScreenBackgroundClickMessage>(HandleBackgroundClick);
        }

        public override void OnHide()
        {
            base.OnHide();
            
            // Reset so that the next message can set the trigger to true again.
            ContinueTrigger.Value = false;
            ServiceFactory.Instance.Resolve<Core.PepePlatform.Services.Queue.QueueService>().TryExecute();

            MessageRouter.RemoveListener<RewardScreenBackgroundClickMessage>(HandleBackgroundClick);
        }
        #endregion

        private void HandleBackgroundClick(RewardScreenBackgroundClickMessage obj)
        {
            // The Animator is looked up on the first background click and cached. If none is
            // found, the click does nothing and the lookup is tried again on the next click.
            if (_animator == null)
            {
                _animator = GetComponent<Animator>();
            }

            if (_animator != null)
            {
                _animator.SetTrigger("skip");
            }
        }

        private RewardInjection _rewardInjection;

        private readonly List<LevelUpRewardDrop> _levelUpRewards = new List<LevelUpRewardDrop>();
        private readonly List<LevelUpRewardDrop> _levelUpUnlocks = new List<LevelUpRewardDrop>();

        private void UpdateLevelUpInformation(LevelUpMessage msg)
        {
            var gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
            if (ReferenceEquals(_rewardInjection, null))
            {
                _rewardInjection = ServiceFactory.Instance.Resolve<RewardInjection>();
            }

            // The shown drops are the ones returned by RewardInjection for this level's id, not
            // the message's list as it stands.
            var itemDrops = _rewardInjection.GetUpdatedRewards(_levelUpRewardIdPrefix + msg.Experience.Level, msg.ItemDrops);
            
            // Only show Action Points if there are upgrades to Action Points
            var hasActionPoints = msg.PreviousActionPoints != msg.CurrentActionPoints;
            
            for (int i = 0; i < itemDrops.Count; i++)
            {
                var item = itemDrops[i];
                // Drops whose item id is unknown to GameItemFacade appear in neither list.
                var gameItem = gameItemFacade.GetGameItemById(item.ItemId, GameItemType.Unknown);
                if (ReferenceEquals(gameItem, null))
                {
                    continue;
                }

                if ((item.ItemId == "action_points" && hasActionPoints) ||
                    !_rewardTypeFilterBlackList.Contains(gameItem.Type))
                {
                    _levelUpRewards.Add(new LevelUpRewardDrop(item, msg));
                }

                // Tested separately from the rewards test above. Every unlock type is in the
                // blacklist, so an unlock item also reaches the rewards list only through the
                // action_points clause.
                if (_unlockTypeFilter.Contains(gameItem.Type))
                {
                    if (gameItem.Type == GameItemType.Region)
                    {
                        _unlockRegion = true;
                    }

                    _levelUpUnlocks.Add(new LevelUpRewardDrop(item, msg));
                }
            }

            LevelUpRewards.Value = _levelUpRewards;
            LevelUpUnlocks.Value = _levelUpUnlocks;

            // True when no unlocks were collected, for example when every drop is a regular
            // reward.
            OnlyRewards.Value = !LevelUpUnlocks.Value.Any();
            ContinueTrigger.Value = true;
        }

        public void Continue()
        {
            LeanplumInterstitial.Trigger(LeanplumInterstitial.LeanplumInterstitialTrigger.PlayerLevelUp);
            ServiceFactory.Instance.Resolve<Core.PepePlatform.Services.Queue.QueueService>().IgnoreNextTrigger();
            UIManager.Instance.DisableLayer((int)eLayers.POPUP);

            // Needs both a Region unlock in the latest message and the HOME state.
            if (_unlockRegion && UIManagerUtils.IsAtUIState("HOME"))
            {
                UIManager.Instance.ChangeState("HOME_CITY_TRANSITION");
            }
        }

        public void OnScrollRectChanged()
        {
            MessageRouter.RaiseMessage(_dismissTooltipMessage);
        }
    }

    /// <summary>
    /// Pairs one item drop with the message it came from, so each list entry also carries the
    /// level-up context.
    /// </summary>
    public class LevelUpRewardDrop
    {
        public Core.PepePlatform.Services.GameItem.Model.GIItemDropEntity ItemDropEntity;
        public LevelUpMessage Message;

        public LevelUpRewardDrop(Core.PepePlatform.Services.GameItem.Model.GIItemDropEntity itemDropEntity, LevelUpMessage message)
        {
            ItemDropEntity = itemDropEntity;
            Message = message;
        }
    }
}
