/*
 * Inventory item model for one goal or achievement. It is filled either from a transport
 * TPlayerGoal, where the constructor picks DailyGoal or Achievement and maps the fields and state,
 * or by an object initializer as GoalsLocal does. Copy overwrites every field from another
 * PlayerGoal, which lets GoalsOnline update the goals it holds in place. Type is always set to
 * Goal, the value the goal services filter inventory items on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Util;
using Pepe.Client.Services.Transport.Data.Player.Item.Goal;

namespace Branevia.Pepe.Core.PepePlatform
{
    public class PlayerGoal : PlayerItem
    {
        public string TitleText;
        public string Description;
        public long CurrentProgress;
        public long TotalProgress;
        public long LastProgressChangeTimeStamp;
        public long NextResetTimestamp;
        public string ButtonLink;
        public EGoalState State;
        public EGoalType GoalType;
        public string AmazonAchievementId;
        public string AppleAchievementId;
        public string GoogleAchievementId;
        public List<GIItemDropEntity> Rewards;

        public PlayerGoal()
        {
            // Leaves GoalType Unknown and Rewards null until the caller sets them.
            Initialize(EGoalType.Unknown);
        }

        public PlayerGoal(TPlayerGoal goal)
        {
            DebugLog.Message(goal.NextResetTimestamp);
            // A positive reset time marks a daily goal; zero or a negative value makes it an
            // achievement.
            Initialize(goal.NextResetTimestamp > 0 ? EGoalType.DailyGoal : EGoalType.Achievement, goal);
        }

        public PlayerGoal(EGoalType goalType, TPlayerGoal goal)
        {
            Initialize(goalType, goal);
        }

        private void Initialize(EGoalType goalType, TPlayerGoal goal = null)
        {
            Type = EPlayerItemType.Goal;
            GoalType = goalType;
            if (goal != null)
            {
                ToPlayerGoal(goal);
            }
        }


        /// <summary>
        /// GoalType is left as Initialize set it. goal.Rewards must not be null, since Select on
        /// null throws.
        /// </summary>
        private void ToPlayerGoal(TPlayerGoal goal)
        {
            PlayerItemId = goal.Id;
            TitleText = goal.TitleText;
            Description = goal.DescriptionText;
            CurrentProgress = goal.ProgressCurrent;
            TotalProgress = goal.ProgressRequired;
            LastProgressChangeTimeStamp = goal.LastProgressChangeTimestamp;
            NextResetTimestamp = goal.NextResetTimestamp;
            ButtonLink = goal.OptionalButtonLink;
            AmazonAchievementId = goal.AmazonAchievementId;
            AppleAchievementId = goal.AppleAchievementId;
            GoogleAchievementId = goal.GoogleAchievementId;
            Rewards = goal.Rewards.Select(e => new GIItemDropEntity(e.ItemId, e.Amount, e.IsSpecial)).ToList();
            // Any state besides the three listed maps to Unavailable.
            switch (goal.State)
            {
                case TEGoalState.AVAILABLE:
                    State = EGoalState.Available;
                    break;

                case TEGoalState.CLAIMABLE:
                    State = EGoalState.Claimable;
                    break;

                case TEGoalState.CLAIMED:
                    State =EGoalState.Claimed;
                    break;

                default:
                    State = EGoalState.Unavailable;
                    break;
            }
        }

        /// <summary>
        /// Throws ArgumentException for null or for any PlayerModel that is not a PlayerGoal.
        /// </summary>
        public override void Copy(PlayerModel src)
        {
            PlayerGoal goal = src as PlayerGoal;

            if (goal == null)
            {
                throw new ArgumentException("Received PlayerModel is not a PlayerGoal.");
            }
            // Fields assigned after base.Copy take the source's values, whatever the base copy
            // set.
            base.Copy(src);
            PlayerItemId = goal.PlayerItemId;
            TitleText = goal.TitleText;
            Description = goal.Description;
            CurrentProgress = goal.CurrentProgress;
            TotalProgress = goal.TotalProgress;
            LastProgressChangeTimeStamp = goal.LastProgressChangeTimeStamp;
            NextResetTimestamp = goal.NextResetTimestamp;
            ButtonLink = goal.ButtonLink;
            AmazonAchievementId = goal.AmazonAchievementId;
            AppleAchievementId = goal.AppleAchievementId;
            GoogleAchievementId = goal.GoogleAchievementId;
            // The Rewards list is shared with the source, not duplicated, so changing one list
            // changes both.
            Rewards = goal.Rewards;
            State = goal.State;
            // Unlike ToPlayerGoal, this copies GoalType too.
            GoalType = goal.GoalType;
        }
    }
    public class PlayerGoalsUpdatedMessage
    {
        public List<PlayerGoal> PlayerGoalsList;
    }


}
