/*
 * Client model of a campaign built from a TCampaignV2. It stores the instance limit, the refresh
 * window, availability and a two-value campaign type, registers level and character unlock
 * requirements when the source defines them, and maps each chapter reference to its weight. Copy
 * updates an existing instance from a newer GICampaign in place. This includes Priority, which the
 * constructor leaves at zero. Copy then hands the requirement list and localization map over
 * through the base class.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes.Requirements;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Transport.Data.Game.Item.Battle.Campaign.V2;
using Pepe.Client.Services.Transport.Data.Game.Item.Battle.Campaign.V2.Stage;
using Pepe.Client.Services.Transport.Data.Prioritization;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes
{
    public class GICampaign : GIBaseCampaignItem
    {
        public int Priority { get; private set; }

        public int MaximumInstances { get; private set; }

        /// <summary>
        /// Length of the refresh window in milliseconds, taken as given from the source.
        /// </summary>
        public long RefreshWindowInMillis { get; private set; }

        public bool IsAvailable { get; private set; }

        public ECampaignType CampaignType { get; private set; }

        public Dictionary<string, int> ChapterPriority { get; private set; }

        public override GameItemType Type
        {
            get { return GameItemType.Campaign; }
        }

        public GICampaign(TCampaignV2 obj) : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap, obj.LocalizationKeysMap)
        {
            MaximumInstances = obj.MaximumInstances;
            RefreshWindowInMillis = obj.RefreshWindowInMillis;
            IsAvailable = obj.IsAvailable;
            CampaignType = MakeCampaignType(obj.CampaignType);

            if (obj.LevelRequirement != null)
            {
                // Level checks are registered before the character check, so when several lock
                // reasons apply, GetFirstUnlockRequirement reports a level lock first.
                RegisterUnlockRequirement(new BelowLevelRequirement(this, obj.LevelRequirement));
                RegisterUnlockRequirement(new AboveLevelRequirement(this, obj.LevelRequirement));
            }

            if (obj.CharacterRequirement != null)
            {
                RegisterUnlockRequirement(new CharacterRequirement(this, obj.CharacterRequirement));
            }

            ChapterPriority = new Dictionary<string, int>();
            for (int i = 0; i < obj.Chapters.Count; i++)
            {
                TSinglePrioritizedModelReference reference = obj.Chapters[i];
                // A chapter reference listed twice makes Add throw, so the campaign cannot be
                // built.
                ChapterPriority.Add(reference.ModelReference, reference.Weight);
            }
        }

        public enum ECampaignType
        {
            Fixed,
            Event
        }

        public override void Copy(GIModel newItem)
        {
            GICampaign item = newItem as GICampaign;
            if (item == null)
            {
                return;
            }

            Priority = item.Priority;
            MaximumInstances = item.MaximumInstances;
            RefreshWindowInMillis = item.RefreshWindowInMillis;
            IsAvailable = item.IsAvailable;
            CampaignType = item.CampaignType;

            // The dictionary is cleared and refilled rather than replaced, so anyone holding
            // ChapterPriority sees the new entries.
            ChapterPriority.Clear();
            foreach (KeyValuePair<string,int> keyValue in item.ChapterPriority)
            {
                ChapterPriority.Add(keyValue.Key, keyValue.Value);
            }
            base.Copy(newItem);
        }

        private static ECampaignType MakeCampaignType(TECampaignType type)
        {
            // Only an Event source type maps to Event; every other source value becomes Fixed.
            return type == TECampaignType.Event ? ECampaignType.Event : ECampaignType.Fixed;
        }
    }
}
