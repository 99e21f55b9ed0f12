/*
 * Base class for the goal sub-services, implemented by GoalsLocal and GoalsOnline. Each
 * implementation gives goal and achievement lists and claims an entry by id, reporting through a
 * callback.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Core.PepePlatform
{
    public abstract class IGoals : IClientSubService
    {
        protected IGoals(ClientServices pParent)
            : base(pParent)
        {
        }

        /// <summary>
        /// Each of these properties is a single delegate slot: assigning one replaces any listener,
        /// while += adds one. GoalsOnline checks for null before passing the full updated list.
        /// </summary>
        public Action<IEnumerable<PlayerGoal>> GoalActionListeners { get; set; }
        public Action<IEnumerable<PlayerGoal>> AchievementActionListeners { get; set; }

        public abstract IEnumerable<PlayerGoal> GetGoals();
        public abstract IEnumerable<PlayerGoal> GetAchievements();
        public abstract void ClaimGoal(string goalId, Action<PlayerGoal> action);
        public abstract void ClaimAchievement(string achievementId, Action<PlayerGoal> callback);
        
    }
}
