/*
 * Client model of a chapter built from a TChapter. It records the instance limit and allowed
 * completions, flags the chapter as a daily challenge when it lists available days, registers the
 * unlock requirements the source asks for, and maps each act reference to its weight. Requirements
 * are registered with the weekday check first, then the level pair, league, previous completion
 * and character. This order fixes what GetFirstUnlockRequirement returns when several apply.
 */
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes.Requirements;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Transport.Data.Prioritization;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;
using Pepe.Client.Services.Transport.Data.Game.Item.Battle.Campaign.V2;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes
{
    public class GIChapter : GIBaseCampaignItem
    {
        public int MaximumInstances { get; private set; }

        public Dictionary<string, int> ActPriority { get; private set; }

        public int AllowedCompletions { get; private set; }

        public bool IsDailyChallenge { get; private set; }

        public override GameItemType Type
        {
            get { return GameItemType.Chapter; }
        }

        public GIChapter(TChapter obj)
            : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap, obj.LocalizationKeysMap)
        {
            MaximumInstances = obj.MaximumInstances;
            // A null or empty DaysAvailable makes the chapter an ordinary one with no weekday
            // lock. Any listed day makes it a daily challenge gated by WeekDayRequirement.
            IsDailyChallenge = obj.DaysAvailable != null && obj.DaysAvailable.Count > 0;
            if (obj.DaysAvailable != null && obj.DaysAvailable.Count > 0)
            {
                RegisterUnlockRequirement(new WeekDayRequirement(this, obj.DaysAvailable));
            }
            if (obj.LevelRequirement != null)
            {
                RegisterUnlockRequirement(new BelowLevelRequirement(this, obj.LevelRequirement));
                RegisterUnlockRequirement(new AboveLevelRequirement(this, obj.LevelRequirement));
            }

            // An empty league string is treated the same as none, so no league lock is added.
            if (!string.IsNullOrEmpty(obj.RequiredLeague))
            {
                RegisterUnlockRequirement(new LeagueRequirement(this, obj.RequiredLeague));
            }

            if (obj.RequiresPreviousCompletion)
            {
                RegisterUnlockRequirement(new MissingPreviousRequirement(this));
            }

            if (obj.CharacterRequirement != null)
            {
                RegisterUnlockRequirement(new CharacterRequirement(this, obj.CharacterRequirement));
            }

            if (obj.RequiresPreviousCompletion)
            {
                RegisterUnlockRequirement(new MissingPreviousRequirement(this));
            }

            ActPriority = new Dictionary<string, int>();
            for (int i = 0; i < obj.Acts.Count; i++)
            {
                TSinglePrioritizedModelReference reference = obj.Acts[i];
                // Act references must be unique, because a repeat makes Add throw during
                // construction.
                ActPriority.Add(reference.ModelReference, reference.Weight);
            }

            // Taken from the source's per-period completion allowance.
            AllowedCompletions = obj.AllowedCompletionsInPeriod;
        }

        public override void Copy(GIModel newItem)
        {
            GIChapter item = newItem as GIChapter;
            if (item == null)
            {
                return;
            }
            MaximumInstances = item.MaximumInstances;
            // The dictionary is refilled in place, so the same instance is kept.
            ActPriority.Clear();
            foreach (KeyValuePair<string,int> keyValue in item.ActPriority)
            {
                ActPriority.Add(keyValue.Key, keyValue.Value);
            }
            base.Copy(newItem);
        }
    }
}
