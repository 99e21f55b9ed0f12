/*
 * Builds an experience level curve from a rewarded transport curve, indexed by level number. Each
 * level gets its required experience and an optional reward, which is resolved by id through a
 * shared reward lookup. The constructor works out MaxLevel and logs errors for missing or
 * non-positive entries, and GetExperienceFromLevel adds up the totals.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Common.Util.Collections;
using Branevia.DataStructures.Utilities;
using Pepe.Client.Services.Transport.Data.Game.Item.LevelCurve.Rewarded;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    [Serializable]
    public class GIExperience : GIBaseItem
    {
        public int MaxLevel;

        public List<int> ExperiencePerLevel;

        public List<GIReward> RewardPerLevel;

        /// <summary>
        /// The parameterless constructor leaves the lists null, so GetExperienceFromLevel would
        /// throw until Copy fills them.
        /// </summary>
        public GIExperience()
            : base(string.Empty, string.Empty, -1, null)
        { }

        public GIExperience(Dictionary<string, GIReward> dataSource, TRewardedLevelCurve obj)
            : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap)
        {
            ExperiencePerLevel = new List<int>(128);
            RewardPerLevel = new List<GIReward>(128);
            foreach (KeyValuePair<short, TRewardedLevelCurveEntry> entry in obj.RewardedLevelCurveEntries)
            {
                // The index writes below need at least Key+1 slots. For example, a key of 12 needs
                // 13 slots, so both lists are grown first.
                ListUtilities.EnsureCapacity(ExperiencePerLevel, entry.Key + 1, -1);
                ListUtilities.EnsureCapacity(RewardPerLevel, entry.Key + 1, null);

                GIReward rewardReference = null;
                if (entry.Value.RewardReference != null)
                {
                    // An id that is not in dataSource leaves rewardReference null, so the level
                    // has no reward.
                    dataSource.TryGetValue(entry.Value.RewardReference, out rewardReference);
                }

                ExperiencePerLevel[entry.Key] = entry.Value.Value;
                RewardPerLevel[entry.Key] = rewardReference;
            }

            // A non-positive MaxLevel from the source falls back to the highest index. For
            // example, keys 0..10 give Count 11 and MaxLevel 10.
            MaxLevel = obj.MaxLevel > 0 ? obj.MaxLevel : ExperiencePerLevel.Count - 1;

            if (MaxLevel >= ExperiencePerLevel.Count)
            {
                Debug.LogError("[GIExperience::ctor] Not enough values in experience curve");
            }

            // Level 0 is skipped. Only levels 1..MaxLevel must hold positive experience.
            for (int i = 1; i <= MaxLevel; ++i)
            {
                if (ExperiencePerLevel[i] <= 0)
                {
                    Debug.LogError("[GIExperience::ctor] Experience per level not set properly for level '" + i
                                   + "'");
                }
            }
        }

        public override GameItemType Type
        {
            get { return GameItemType.Experience; }
        }

        public override void Copy(GIModel newItem)
        {
            GIExperience item = newItem as GIExperience;

            if (item != null)
            {
                MaxLevel = item.MaxLevel;
                // The lists are shared with the source item, not duplicated.
                ExperiencePerLevel = item.ExperiencePerLevel;
                RewardPerLevel = item.RewardPerLevel;
                base.Copy(item);
            }
        }

        public int GetExperienceFromLevel(int level)
        {
            int experience = 0;
            // This adds up levels 1 through level and ignores index 0. With entries
            // [_,100,200,300], level 3 gives 600. A level of 0 or below gives 0.
            for (int i = 1; i <= level; i++)
            {
                experience += ExperiencePerLevel[i];
            }

            return experience;
        }
    }
}
