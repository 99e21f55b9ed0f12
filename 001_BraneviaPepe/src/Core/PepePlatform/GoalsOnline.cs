/*
 * Holds the player's daily goals and achievements, both read from the player inventory's Goal
 * items and split by GoalType. After Initialize, inventory messages merge new or changed goal
 * items into those lists in place. When a state or progress value moved, the whole updated list
 * goes to the matching listener. Claims go to the platform service: on success the held goal is
 * marked Claimed, its rewards become the server's item drops, the inventory cache is updated and
 * the caller's callback runs. On failure a critical error is reported and the callback is not
 * called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using Pepe.Client.Services;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service.Goal.Achievement;
using Pepe.Client.Services.Service.Goal.Repeatable;
using Pepe.Client.Services.Transport.Goals.V1;
using Branevia.Util;

namespace Branevia.Pepe.Core.PepePlatform
{
    public class GoalsOnline : IGoals
    {
        private List<PlayerGoal> _goals;
        private List<PlayerGoal> _achievements;
        private readonly InventoryFacade _inventoryFacade;


        public GoalsOnline(ClientServices pParent) : base(pParent)
        {
            _inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
        }

        public override void Initialize()
        {
            // Later inventory messages keep both lists current through
            // HandleInventoryItemsMessage.
            MessageRouter.AddListener<InventoryItemsMessage>(HandleInventoryItemsMessage);

            // Every Goal-typed inventory item is cast to PlayerGoal; an item of another class
            // makes Cast throw.
            // The inventory service is read, as the inventory facade is initialized only after the services.
            List<PlayerGoal> goals=_parent.Get<IPlayerInventory>().GetItemsByType(EPlayerItemType.Goal).Cast<PlayerGoal>().ToList();

            // Goals whose GoalType is neither DailyGoal nor Achievement, such as Unknown, land in
            // neither list and cannot be claimed here.
            _goals = goals.Where(item => item.GoalType == EGoalType.DailyGoal).ToList();
            _achievements = goals.Where(item => item.GoalType == EGoalType.Achievement).ToList();
            
            Initialized = true;
            Status = EStatus.Ready;
        }

        public override void AfterInitialize()
        {
        }

        /// <summary>
        /// Items of other types are dropped before the Cast, so only the Goal items must be
        /// PlayerGoal instances. A group that is empty in the message leaves its list untouched, so
        /// this path adds and updates goals but never removes them.
        /// </summary>
        private void HandleInventoryItemsMessage(InventoryItemsMessage msg)
        {
            List<PlayerGoal> goals = msg
                .Items
                .Where(item => item.Type == EPlayerItemType.Goal)
                .Cast<PlayerGoal>()
                .ToList();

            List<PlayerGoal> dailyGoals = goals.Where(item => item.GoalType == EGoalType.DailyGoal).ToList();
            List<PlayerGoal> dailyAchievements = goals.Where(item => item.GoalType == EGoalType.Achievement).ToList();

            // The Any check short-circuits, so UpdateList and the listener run only when the
            // message carried items of that group. Listeners receive the full list, not just the
            // changed items.
            if (dailyGoals.Any() && UpdateList(_goals, dailyGoals))
            {
                if (GoalActionListeners != null)
                {
                    GoalActionListeners(_goals);
                }
            }
           
            if (dailyAchievements.Any() && UpdateList(_achievements, dailyAchievements))
            {
                if (AchievementActionListeners != null)
                {
                    AchievementActionListeners(_achievements);
                }
            }
        }

        /// <summary>
        /// Merges by PlayerItemId. A known goal is overwritten in place through Copy, so references
        /// held elsewhere, including the ones captured by pending claims, stay valid. An unknown
        /// goal is appended as the message's own object.
        /// </summary>
        private static bool UpdateList(ICollection<PlayerGoal> goals, IEnumerable<PlayerGoal> modifiedGoals)
        {
            bool changed = false;

            foreach (var modifiedGoal in modifiedGoals)
            {
                PlayerGoal goal = goals.FirstOrDefault(i => i.PlayerItemId == modifiedGoal.PlayerItemId);

                if (goal != null)
                {
                    EGoalState state = goal.State;
                    long progress = goal.CurrentProgress;

                    goal.Copy(modifiedGoal);

                    // Only a State or CurrentProgress difference counts as a change, though Copy
                    // has already taken every field. For example, a held goal at progress 3,
                    // Available, that receives progress 3, Available with a new title is updated
                    // but leaves changed false, while a goal with an unseen id sets it true.
                    changed = changed || goal.State != state || goal.CurrentProgress != progress;
                }
                else
                {
                    goals.Add(modifiedGoal);

                    changed = true;
                }
            }
            return changed;
        }


        public override IEnumerable<PlayerGoal> GetGoals()
        {
            // Returns the live list, which is null until Initialize runs and grows as messages add
            // goals.
            return _goals;
        }

        public override IEnumerable<PlayerGoal> GetAchievements()
        {
            return _achievements;
        }

        public override void ClaimGoal(string goalId, Action<PlayerGoal> callback)
        {
            // Only daily goals are searched, and an unknown id sends nothing, so the callback
            // never runs. No state check is made here, which leaves the decision on whether the
            // goal can be claimed to the service.
            PlayerGoal playerGoal = _goals.Find(i => i.PlayerItemId == goalId);
            if (playerGoal != null)
            {
                var request =
                    new ClaimRepeatableGoal(
                        new TClaimGoalRequest() { GoalId = goalId },
                        null,
                        (error) =>
                        {
                            // On failure the goal keeps its state and the callback is not invoked.
                            NotifyCriticalError(ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.PlayerGoal, error));
                        },
                        (success) =>
                        {
                            GoalClaimed(success, playerGoal, callback);
                        });
                ((PepeServiceFacade) PepePlatformFacade.Instance()).MakeRequest<TClaimGoalResponse, ErrorResponse>(request,false);
            }
        }

        public override void ClaimAchievement(string achievementId, Action<PlayerGoal> callback)
        {
            // Follows the same flow as ClaimGoal, but looks the id up among achievements and sends
            // a ClaimAchievement request; both paths end in GoalClaimed.
            PlayerGoal playerGoal = _achievements.Find(i => i.PlayerItemId == achievementId);

            if (playerGoal != null)
            {
                var request =
                    new ClaimAchievement(
                        new TClaimGoalRequest() { GoalId = achievementId },
                        null,
                        (error) =>
                        {
                            NotifyCriticalError(ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.PlayerGoal, error));
                        },
                        (success) =>
                        {
                            GoalClaimed(success, playerGoal, callback);
                        });
                ((PepeServiceFacade) PepePlatformFacade.Instance()).MakeRequest<TClaimGoalResponse, ErrorResponse>(request,false);
            }
        }

        private void GoalClaimed(ParsedServiceResponse<TClaimGoalResponse> success, PlayerGoal playerGoal, Action<PlayerGoal> callback)
        {
            // State is set locally rather than waiting for an inventory message. Rewards is
            // replaced by the drops the service actually granted, so the callback sees what was
            // received.
            playerGoal.State = EGoalState.Claimed;
            playerGoal.Rewards = success.ServiceResponse.ItemDrops.Select(i => new GIItemDropEntity(i)).ToList();
            // CacheUpdate is called with the full response before the callback runs.
            _parent.Get<IPlayerInventory>().CacheUpdate(success);
            callback.Invoke(playerGoal);
        }
    }
}
