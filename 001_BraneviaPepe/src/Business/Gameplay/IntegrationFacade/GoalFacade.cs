/*
 * Exposes the player's daily goals and achievements from the goals service and turns the service's
 * callbacks into MessageRouter messages. The constructor resolves every dependency from
 * ServiceFactory and subscribes one handler to both goal and achievement updates, so either kind
 * of change raises a PlayerGoalsUpdatedMessage. The goal list switches to tutorial achievements
 * while a tutorial step is active. Claiming first raises a preview for each reward, then sends the
 * request that matches the goal type, and the service's response raises a RewardDropMessage.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Util;
using Frictionless;

namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade {
    public class GoalFacade {
        public GoalFacade() {
            _globalTime = ServiceFactory.Instance.Resolve<GlobalTimeFacade>();
            _goalsService = ServiceFactory.Instance.Resolve<ClientServices>().Get<IGoals>();
            _gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
            _tutorialFacade = ServiceFactory.Instance.Resolve<TutorialFacade>();
            // Both listener events share one handler, so subscribers of PlayerGoalsUpdatedMessage
            // cannot tell goal updates from achievement updates.
            _goalsService.GoalActionListeners += OnPlayerGoalUpdated;
            _goalsService.AchievementActionListeners += OnPlayerGoalUpdated;
        }

        public IEnumerable<PlayerGoal> Goals {
            get {
                if ( !TutorialFacade.DisableTutorial && _tutorialFacade.HasActiveStep ) {
                    // when tutorial is activate, shows only achievements of the tutorial
                    var tutorialGoals = _goalsService.GetAchievements().Where(i => i.TitleText.Contains("tutorial_") && (i.State == EGoalState.Available || i.State == EGoalState.Claimable)).ToList();
                    // If no tutorial achievement is Available or Claimable, the regular daily
                    // goals are shown even though a tutorial step is active.
                    return tutorialGoals.Any() ? tutorialGoals : _goalsService.GetGoals();
                } else {
                    return _goalsService.GetGoals();
                }
            }
        }

        public IEnumerable<PlayerGoal> Achievements {
            // This is the complement of the tutorial filter in Goals, so tutorial achievements
            // only ever appear through Goals.
            get { return _goalsService.GetAchievements().Where(i => i.TitleText.Contains("tutorial_") == false); }
        }

        public long TimeToResetGoals {
            get {
                // The difference is divided by 1000, so a reset timestamp of 125000 against a
                // server time of 5000 gives 120, and a past reset gives 0. During a tutorial the
                // first entry can be a tutorial achievement, whose timestamp is then used.
                return Goals.Any() ? System.Math.Max(0, (Goals.First().NextResetTimestamp - _globalTime.ServerTime()) / 1000) : 0;
            }
        }

        private void OnPlayerGoalUpdated( IEnumerable<PlayerGoal> obj ) {
            MessageRouter.RaiseMessage(new PlayerGoalsUpdatedMessage { PlayerGoalsList = obj.ToList() });
        }

        public void ClaimGoal( PlayerGoal goal ) {
            // Previews are raised before the claim request is sent, so they appear even for an
            // unknown goal type that is never claimed.
            foreach ( var itemDrop in goal.Rewards ) {
                var item = _gameItemFacade.GetGameItemById(itemDrop.ItemId);
                MessageRouter.RaiseMessage(new HUDInfoPreviewMessage(item));
            }
            
            switch ( goal.GoalType ) {
                case EGoalType.DailyGoal:
                    _goalsService.ClaimGoal(goal.PlayerItemId, OnClaimResponse);
                    break;
                case EGoalType.Achievement:
                    _goalsService.ClaimAchievement(goal.PlayerItemId, OnClaimResponse);
                    break;
                default:
                    // No request is sent here, so no RewardDropMessage follows.
                    DebugLog.Warning("claim failed - unknown goal type");
                    break;
            }
        }

        private void OnClaimResponse( PlayerGoal goal ) {
            // Uses the goal returned by the service, not the instance passed to ClaimGoal.
            MessageRouter.RaiseMessage(new RewardDropMessage(goal.PlayerItemId, goal.Rewards));
        }

        private readonly IGoals _goalsService;
        private readonly GlobalTimeFacade _globalTime;
        private readonly GameItemFacade _gameItemFacade;
        private readonly TutorialFacade _tutorialFacade;
    }
}
