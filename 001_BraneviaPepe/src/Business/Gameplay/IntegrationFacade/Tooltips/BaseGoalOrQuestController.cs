/*
 * Decides which goal or quest should next get a tooltip by remembering the last seen progress of
 * each item id and reacting only when that progress grows. The constructor marks every initial
 * item as seen. Each update resets the pending pick, records unseen items, and lets items with new
 * progress that pass the subclass's IsValidItem compete for the single queued slot through
 * IsHigherPriority and the main HUD item. GetNextItem returns the winner of the latest update, and
 * ClearQueuedItem or OnItemClaimed records its progress as seen.
 */
using System.Collections.Generic;
using Branevia.Pepe.Common.Util.Collections;
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;

namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade.Tooltips
{
    public abstract class BaseGoalOrQuestController
    {
        private DailyGoalOrQuestInfo              _queuedItem;
        private DailyGoalOrQuestInfo              _nextItem;
        private DailyGoalOrQuestInfo              _mainHudItem;
        /// <summary>
        /// Maps each UniqueId to its last recorded progress; an item surfaces again only when its
        /// progress exceeds this value.
        /// </summary>
        private readonly Dictionary<string, long> _viewedItems;
        protected abstract bool IsValidItem(DailyGoalOrQuestInfo item);
        protected abstract bool IsHigherPriority(EGoalQuestType typeA, EGoalQuestType typeB);

        protected BaseGoalOrQuestController(List<DailyGoalOrQuestInfo> quests, List<DailyGoalOrQuestInfo> goals, List<DailyGoalOrQuestInfo> eventQuests)
        {
            _viewedItems = new Dictionary<string, long>();
            SetInitialItemsToViewed(quests);
            SetInitialItemsToViewed(goals);
            SetInitialItemsToViewed(eventQuests);
        }

        public void UpdateQuests(List<DailyGoalOrQuestInfo> items, DailyGoalOrQuestInfo mainHudItem)
        {
            SetupItems(items, mainHudItem);
        }

        public void UpdateGoals(List<DailyGoalOrQuestInfo> items, DailyGoalOrQuestInfo mainHudItem)
        {
            SetupItems(items, mainHudItem);
        }

        public void UpdateEventQuests(List<DailyGoalOrQuestInfo> items, DailyGoalOrQuestInfo mainHudItem)
        {
            SetupItems(items, mainHudItem);
        }

        public DailyGoalOrQuestInfo GetNextItem()
        {
            return _nextItem;
        }

        public void ClearQueuedItem()
        {
            if (_queuedItem != null)
            {
                _viewedItems.AddOrUpdate(_queuedItem.UniqueId, _queuedItem.CurrentProgress);
                _queuedItem = null;
            }
        }

        public void OnItemClaimed(string id)
        {
            if (_queuedItem != null &&
                id == _queuedItem.UniqueId)
            {
                ClearQueuedItem();
            }
        }

        /// <summary>
        /// For example, with the queued item at progress 3, an update at 3 still counts as the
        /// queued item and is skipped, while one at 5 counts as new progress.
        /// </summary>
        public bool IsQueuedItem(DailyGoalOrQuestInfo item)
        {
            return _queuedItem != null &&
                   item.UniqueId == _queuedItem.UniqueId &&
                   item.CurrentProgress <= _queuedItem.CurrentProgress;
        }

        /// <summary>
        /// An empty update changes nothing, so the previous pick and main HUD item survive it;
        /// otherwise _nextItem starts at null and GetNextItem returns only what this update
        /// selects.
        /// </summary>
        private void SetupItems(List<DailyGoalOrQuestInfo> items, DailyGoalOrQuestInfo mainHudItem)
        {
            if (!items.IsNullOrEmpty())
            {
                _mainHudItem = mainHudItem;
                _nextItem    = null;
                GetNewItem(items);
            }
        }

        /// <summary>
        /// When several items in one list qualify, each may replace the queued item, so the last
        /// winner in list order becomes _nextItem.
        /// </summary>
        private void GetNewItem(List<DailyGoalOrQuestInfo> items)
        {
            for (int i = 0; i < items.Count; i++)
            {
                DailyGoalOrQuestInfo item = items[i];
                if (IsNewItem(item))
                {
                    _viewedItems.Add(item.UniqueId, item.CurrentProgress);
                }
                else if (IsNewItemProgress(item) &&
                         IsValidItem(item))
                {
                    TrySetNextItem(item);
                }
            }
        }

        /// <summary>
        /// A displaced queued item is recorded as seen at its queued progress and a losing item at
        /// its current progress, so neither fires again until its progress rises.
        /// </summary>
        private void TrySetNextItem(DailyGoalOrQuestInfo item)
        {
            if (HasHigherPriorityThanQueuedItem(item))
            {
                if (_queuedItem != null)
                {
                    _viewedItems.AddOrUpdate(_queuedItem.UniqueId, _queuedItem.CurrentProgress);
                }

                _nextItem   = item;
                _queuedItem = item;
            }
            else
            {
                _viewedItems.AddOrUpdate(item.UniqueId, item.CurrentProgress);
            }
        }


        /// <summary>
        /// An unknown id counts as new only while nothing else is queued; if a different item is
        /// queued, the unknown id falls through to IsNewItemProgress and can compete for the
        /// tooltip immediately.
        /// </summary>
        private bool IsNewItem(DailyGoalOrQuestInfo item)
        {
            return !string.IsNullOrEmpty(item.UniqueId) &&
                   !_viewedItems.ContainsKey(item.UniqueId) &&
                   (_queuedItem == null || _queuedItem.UniqueId == item.UniqueId);
        }

        private bool IsNewItemProgress(DailyGoalOrQuestInfo item)
        {
            return !IsQueuedItem(item) && !IsViewedItem(item);
        }

        private bool IsViewedItem(DailyGoalOrQuestInfo item)
        {
            return !string.IsNullOrEmpty(item.UniqueId) &&
                   _viewedItems.TryGetValue(item.UniqueId, out long viewedValue) &&
                   item.CurrentProgress <= viewedValue;
        }

        private bool HasHigherPriorityThanQueuedItem(DailyGoalOrQuestInfo item)
        {
            // The main HUD item always wins; any other challenger needs a higher type according to
            // the subclass, and it still loses to a queued main HUD item.
            bool addToQueue = _queuedItem == null || IsMainHudItem(item);

            if (!addToQueue)
            {
                addToQueue = IsHigherPriority(item.GoalQuestType, _queuedItem.GoalQuestType) && !IsMainHudItem(_queuedItem);
            }

            return addToQueue;
        }

        private bool IsMainHudItem(DailyGoalOrQuestInfo item)
        {
            return _mainHudItem != null && item.hashId == _mainHudItem.hashId && item.UniqueId == _mainHudItem.UniqueId;
        }

        private void SetInitialItemsToViewed(List<DailyGoalOrQuestInfo> items)
        {
            for (int i = 0; i < items.Count; ++i)
            {
                DailyGoalOrQuestInfo item = items[i];
                _viewedItems.AddOrUpdate(item.UniqueId, item.CurrentProgress);
            }
        }
    }
}
