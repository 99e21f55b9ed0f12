/*
 * Holds one daily goal or quest in client form, built from a Thrift TQuestInfo or copied from
 * another instance. The Thrift path localizes the title and description, looks up the deep-link
 * asset path, converts the rewards and maps the Thrift state. It also derives hashId from
 * UniqueId. That path needs LocalizationService and ClientServices registered in ServiceFactory.
 * CompareTo orders quests for display by state, priority, progress rate and title.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Common.Localization;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;
using Pepe.Client.Services.Transport.quests;
using Frictionless;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests
{
    [Serializable]
    public class DailyGoalOrQuestInfo : IComparable<DailyGoalOrQuestInfo>
    {
        /// <summary>
        /// Derived from UniqueId on the Thrift path and taken over by CopyFrom. The copy
        /// constructor leaves it at 0.
        /// </summary>
        public int hashId;
        public string AchievementId;
        public string UniqueId;
        /// <summary>
        /// The raw Thrift title key. TitleText holds its localized text.
        /// </summary>
        public string ItemName;
        public string TitleText;
        public string Description;
        public long CurrentProgress;
        public long TotalProgress;
        public string ButtonLink;
        public bool IsMainHudEnabled;
        public int MainHudPriority;
        public string RewardReference;

        public EGoalQuestState State;
        public EGoalQuestType GoalQuestType;
        public int Priority;

        /// <summary>
        /// The default and Thrift constructors start this as an empty list, and it stays empty when
        /// the Thrift rewards are null. The copy constructor with copyRewards false leaves it null.
        /// </summary>
        public List<GIItemDropEntity> Rewards;

        #region LIFE CYCLE
        /// <summary>
        /// Resolves to the Thrift constructor with a null quest, so only Rewards (empty) and
        /// GoalQuestType get set.
        /// </summary>
        public DailyGoalOrQuestInfo(EGoalQuestType goalQuestType = EGoalQuestType.Unknown) : this(null, goalQuestType)
        { }

        /// <summary>
        /// Copies fields one by one. When copyRewards is true, both instances share the same
        /// Rewards list, so changes to that list show in both.
        /// </summary>
        public DailyGoalOrQuestInfo(DailyGoalOrQuestInfo other, bool copyRewards)
        {
            AchievementId = other.AchievementId;
            UniqueId = other.UniqueId;
            ItemName = other.ItemName;
            TitleText = other.TitleText;
            Description = other.Description;
            CurrentProgress = other.CurrentProgress;
            TotalProgress = other.TotalProgress;
            ButtonLink = other.ButtonLink;
            State = other.State;
            GoalQuestType = other.GoalQuestType;
            Priority = other.Priority;
            IsMainHudEnabled = other.IsMainHudEnabled;
            MainHudPriority = other.MainHudPriority;
            if (copyRewards)
            {
                Rewards = other.Rewards;
                RewardReference = other.RewardReference;
            }
        }

        public DailyGoalOrQuestInfo(TQuestInfo thriftGoalOrQuest, EGoalQuestType goalQuestType)
        {
            Initialize(thriftGoalOrQuest, goalQuestType);
        }
        #endregion

        public float RateProgress
        {
            // Progress as a fraction of the total: 3 of 4 gives 0.75. The float cast makes this
            // float division. A total of 0 gives Infinity, or NaN when progress is also 0.
            get { return CurrentProgress / (float)TotalProgress; }
        }

        /// <summary>
        /// Unlike the copy constructor, this always takes Rewards, RewardReference and hashId. The
        /// Rewards list is shared by reference.
        /// </summary>
        public void CopyFrom(DailyGoalOrQuestInfo other)
        {
            AchievementId = other.AchievementId;
            UniqueId = other.UniqueId;
            ItemName = other.ItemName;
            TitleText = other.TitleText;
            Description = other.Description;
            CurrentProgress = other.CurrentProgress;
            TotalProgress = other.TotalProgress;
            ButtonLink = other.ButtonLink;
            State = other.State;
            GoalQuestType = other.GoalQuestType;
            Priority = other.Priority;
            Rewards = other.Rewards;
            IsMainHudEnabled = other.IsMainHudEnabled;
            MainHudPriority = other.MainHudPriority;
            RewardReference = other.RewardReference;
            hashId = other.hashId;
        }

        private void Initialize(TQuestInfo thriftGoalOrQuest, EGoalQuestType goalQuestType)
        {
            Rewards = new List<GIItemDropEntity>();

            GoalQuestType = goalQuestType;

            if (thriftGoalOrQuest != null)
            {
                // Bonus event quests skip the deep-link lookup and get an empty ButtonLink.
                ToGoalOrQuest(thriftGoalOrQuest, goalQuestType == EGoalQuestType.EventQuestBonus);
            }
        }

        private void ToGoalOrQuest(TQuestInfo thriftGoalOrQuest, bool ignoreDeepLink)
        {
            LocalizationService localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();

            AchievementId = thriftGoalOrQuest.AndroidAchievement;
            UniqueId = thriftGoalOrQuest.QuestIdentifer;
            // Needs a non-null QuestIdentifer; calling GetHashCode on null throws.
            hashId = UniqueId.GetHashCode();
            ItemName = thriftGoalOrQuest.Title;
            TitleText = localizationService.Localize(thriftGoalOrQuest.Title);
            Description = localizationService.Localize(thriftGoalOrQuest.Description);
            CurrentProgress = thriftGoalOrQuest.CurrentProgress;
            TotalProgress = thriftGoalOrQuest.RequiredProgress;
            IsMainHudEnabled = thriftGoalOrQuest.IsMainHudEnabled;
            MainHudPriority = thriftGoalOrQuest.MainHudPriority;

            if (!ignoreDeepLink)
            {
                UpdateButtonLink(thriftGoalOrQuest);
            }
            else
            {
                ButtonLink = string.Empty;
            }
            // With null rewards, Rewards stays the empty list, RewardReference stays unset, and an
            // error is logged.
            if (thriftGoalOrQuest.Rewards != null)
            {
                Rewards = GIItemDropEntity.ConvertListFromTItemDrop(thriftGoalOrQuest.Rewards);
                RewardReference = thriftGoalOrQuest.RewardReference;
            }
            else
            {
                UnityEngine.Debug.LogError("[DailyGoalOrQuestInfo] Rewards cannot be null!");
            }

            // Any state other than the three listed becomes Unavailable.
            switch (thriftGoalOrQuest.QuestState)
            {
                case TEQuestState.AVAILABLE:
                    State = EGoalQuestState.Available;
                    break;
                case TEQuestState.CLAIMABLE:
                    State = EGoalQuestState.Claimable;
                    break;
                case TEQuestState.CLAIMED:
                    State = EGoalQuestState.Claimed;
                    break;
                default:
                    State = EGoalQuestState.Unavailable;
                    break;
            }
            Priority = thriftGoalOrQuest.Priority;
        }

        /// <summary>
        /// Follows the DEEP_LINK entry of AssetsMap to a game item id, then to a GIAsset, and
        /// stores that asset's UnityPath in ButtonLink. If any step is missing, it logs an error
        /// and leaves ButtonLink unchanged.
        /// </summary>
        private void UpdateButtonLink(TQuestInfo thriftGoalOrQuest)
        {
            var gameItemService = ServiceFactory.Instance.Resolve<ClientServices>().Get<BaseGameItemService>();
            if (thriftGoalOrQuest.AssetsMap != null)
            {
                if (thriftGoalOrQuest.AssetsMap.ContainsKey(TEAssetType.DEEP_LINK))
                {
                    string giItemIdFromDeepLink = thriftGoalOrQuest.AssetsMap[TEAssetType.DEEP_LINK];
                    if (!string.IsNullOrEmpty(giItemIdFromDeepLink))
                    {
                        GIAsset deepLinkAsset = gameItemService.GetGameItemById<GIAsset>(giItemIdFromDeepLink, GameItemType.Asset);
                        if (deepLinkAsset != null)
                        {
                            ButtonLink = deepLinkAsset.UnityPath;
                        }
                        else
                        {
                            UnityEngine.Debug.LogErrorFormat("[DailyGoalOrQuestInfo] Cannot assign the ButtonLink/DeepLink. No GIAsset found with itemId = {0}", giItemIdFromDeepLink);
                        }
                    }
                    else
                    {
                        UnityEngine.Debug.LogError("[DailyGoalOrQuestInfo] Cannot assign the ButtonLink/DeepLink. AssetsMap[TEAssetType.DEEP_LINK] is null or empty");
                    }
                }
                else
                {
                    UnityEngine.Debug.LogErrorFormat("[DailyGoalOrQuestInfo] Cannot assign the ButtonLink/DeepLink. thriftGoalOrQuest.AssetsMap do not have a value with the DEEP_LINK key. QuestIdentifer = {0} | Title = {1} | Description = {2}", thriftGoalOrQuest.QuestIdentifer, thriftGoalOrQuest.Title, thriftGoalOrQuest.Description);
                }
            }
            else
            {
                UnityEngine.Debug.LogErrorFormat("[DailyGoalOrQuestInfo] thriftGoalOrQuest.AssetsMap is null! Cannot assign the ButtonLink/DeepLink. QuestIdentifer = {0} | Title = {1} | Description = {2}", thriftGoalOrQuest.QuestIdentifer, thriftGoalOrQuest.Title, thriftGoalOrQuest.Description);
            }
        }

        /// <summary>
        /// Valid means non-null with a non-empty UniqueId; no other field is checked.
        /// </summary>
        public static bool IsValidDailyGoalOrQuest(DailyGoalOrQuestInfo dailyGoalOrQuestInfo)
        {
            return dailyGoalOrQuestInfo != null && !string.IsNullOrEmpty(dailyGoalOrQuestInfo.UniqueId);
        }

        /// <summary>
        /// Sort order: higher State value first, since other is compared to this. Then lower
        /// Priority, then higher progress rate, then TitleText compared ordinally. For example, two
        /// quests with the same state and priorities 1 and 2 sort 1 first. With equal priorities,
        /// rates 0.75 and 0.25 sort 0.75 first.
        /// </summary>
        public int CompareTo(DailyGoalOrQuestInfo other)
        {
            int result = other.State.CompareTo(State);
            if (result != 0)
            {
                return result;
            }

            result = Priority.CompareTo(other.Priority);
            if (result != 0)
            {
                return result;
            }

            result = other.RateProgress.CompareTo(RateProgress);
            if (result != 0)
            {
                return result;
            }

            return String.Compare(TitleText, other.TitleText, StringComparison.Ordinal);
        }

    }

}
