/*
 * Shared base for badge nodes that hold one DailyGoalOrQuestNotificationBadgeNode per goal or
 * quest. Every child receives GetMainHudQuestId as a callback, so the children read the main HUD
 * quest cached by UpdateDailyGoalsOrQuestsBadges whenever they need it. Subclasses pass the
 * initial list to the constructor and call UpdateDailyGoalsOrQuestsBadges to add nodes for new
 * entries.
 */
using System.Collections.Generic;
using Branevia.DataStructures;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;
using Frictionless;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public abstract class BaseDailyGoalsAndQuestsNotificationBadgeNode : NotificationBadgeNode
    {
        private DailyGoalsAndQuestsFacade _dailyGoalsAndQuestsFacade;
        /// <summary>
        /// Null until UpdateDailyGoalsOrQuestsBadges first runs, so children built in the
        /// constructor see null before then.
        /// </summary>
        private DailyGoalOrQuestInfo _mainHudQuest;

        protected BaseDailyGoalsAndQuestsNotificationBadgeNode(List<DailyGoalOrQuestInfo> listOfGoalsOrQuests) 
            : base(null)
        {
            _dailyGoalsAndQuestsFacade = ServiceFactory.Instance.Resolve<DailyGoalsAndQuestsFacade>();

            for (int i = 0; i < listOfGoalsOrQuests.Count; i++)
            {
                AddChild(new DailyGoalOrQuestNotificationBadgeNode(listOfGoalsOrQuests[i], GetMainHudQuestId));
            }
        }

        protected void UpdateDailyGoalsOrQuestsBadges(List<DailyGoalOrQuestInfo> listOfGoalsOrQuests)
        {
            _mainHudQuest = _dailyGoalsAndQuestsFacade.GetMainHudQuest();
            
            // Iterates a pooled copy of the input, which goes back to the pool when the block
            // ends.
            using (var copyOfListOfGoalsOrQuests = PooledList<DailyGoalOrQuestInfo>.Get())
            {
                copyOfListOfGoalsOrQuests.AddRange(listOfGoalsOrQuests);

                for (var i = 0; i < copyOfListOfGoalsOrQuests.Count; i++)
                {
                    // Only adds nodes: entries already present by UniqueId are skipped, and
                    // children whose goals have left the list are kept.
                    if (!IsGoalOrQuestInChildren(_children, copyOfListOfGoalsOrQuests[i]))
                    {
                        AddChild(new DailyGoalOrQuestNotificationBadgeNode(copyOfListOfGoalsOrQuests[i], GetMainHudQuestId));
                    }
                }
            }
        }

        /// <summary>
        /// Compares the child's NodeId with the goal's UniqueId using ordinal string equality,
        /// under which two nulls also match.
        /// </summary>
        private static bool IsGoalOrQuestInChildren(LinkedList<NotificationBadgeNode> children, DailyGoalOrQuestInfo dailyGoalOrQuest)
        {
            foreach (var child in children)
            {
                if (string.Equals(child.NodeId, dailyGoalOrQuest.UniqueId))
                {
                    return true;
                }
            }
            return false;
        }

        public DailyGoalOrQuestInfo GetMainHudQuestId()
        {
            return _mainHudQuest;
        }
    }
}
