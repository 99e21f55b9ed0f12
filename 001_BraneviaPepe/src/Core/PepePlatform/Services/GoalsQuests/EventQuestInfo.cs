/*
 * Client-side model of a live-ops quest event, built from its transport data. CopyFrom copies the
 * event's fields and stores the ids of its related quests. UpdateRelatedQuestsReferences must then
 * be called to resolve those ids against a list of quest objects: the bonus-type quest goes to
 * BonusQuest and the rest go into RelatedQuests. Events sort by ascending Priority.
 */
using System;
using System.Collections.Generic;
using Pepe.Client.Services.Transport.Data.Game.Config.Liveops.Event;
using Pepe.Client.Services.Transport.Data.User.Liveops.Event;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests
{
    public class EventQuestInfo : IComparable<EventQuestInfo>
    {
        public string Id { get; private set; }
        public string Name { get; private set; }
        public int Priority { get; private set; }
        public List<DailyGoalOrQuestInfo> RelatedQuests { get; private set; }
        public DailyGoalOrQuestInfo BonusQuest = null;
        public long Duration { get; private set; }
        public long StartDate { get; private set; }
        public long ClaimDate { get; private set; }
        public long EndDate { get; private set; }
        public Color RibbonColor { get; private set; }
        public string RibbonImagePath { get; private set; }
        public string EventGroupHeaderText { get; private set; }
        public string BonusQuestCTAText { get; private set; }

        private List<string> _relatedQuestIds;

        public EventQuestInfo(TQuestLiveOpsEvent eventQuest)
        {
            RelatedQuests = new List<DailyGoalOrQuestInfo>();
            CopyFrom(eventQuest);
        }

        private void AddQuest(string relatedQuest, List<DailyGoalOrQuestInfo> questItems)
        {
            // Ids with no matching quest in the list are skipped.
            DailyGoalOrQuestInfo item = questItems.Find(i => i.UniqueId == relatedQuest);
            if (item == null) return;
            if (item.GoalQuestType == EGoalQuestType.EventQuestBonus)
            {
                BonusQuest = item;
            }
            else
            {
                RelatedQuests.Add(item);
            }

        }

        public void UpdateRelatedQuestsReferences(List<DailyGoalOrQuestInfo> questItems)
        {
            RelatedQuests.Clear();

            // Resolves the ids in their stored order, then sorts RelatedQuests using the quest
            // type's own comparison.
            foreach (var relatedQuest in _relatedQuestIds)
            {
                AddQuest(relatedQuest, questItems);
            }
            RelatedQuests.Sort();

        }
        
        public void CopyFrom(TQuestLiveOpsEvent eventQuest)
        {
            StartDate = eventQuest.StartDate;
            Duration = eventQuest.Duration;
            Id = eventQuest.Id;
            Name = eventQuest.Name;
            Priority = eventQuest.Priority;
            ClaimDate = eventQuest.ClaimDate;
            EndDate = eventQuest.EndDate;
            BonusQuestCTAText = eventQuest.HeaderQuestEventLocKey;
            EventGroupHeaderText = eventQuest.EventGroupHeaderLocKey;
            // Copies the id list, so later changes to the transport object do not affect it.
            // RelatedQuests itself is left unchanged until the next reference update.
            _relatedQuestIds = new List<string>(eventQuest.RelatedQuests);
            RibbonImagePath = eventQuest.IconUrl;
            // The background colour is parsed as an HTML colour string. An empty or unparsable
            // value falls back to white.
            if (!string.IsNullOrEmpty(eventQuest.BackgroundColor) && ColorUtility.TryParseHtmlString(eventQuest.BackgroundColor, out Color parsedColor))
            {
                RibbonColor = parsedColor;
            }
            else
            {
                RibbonColor = Color.white;
            }
            
        }

        /// <summary>
        /// Lower Priority values sort first.
        /// </summary>
        public int CompareTo(EventQuestInfo other)
        {
            return Priority.CompareTo(other.Priority);
        }
    }
}
