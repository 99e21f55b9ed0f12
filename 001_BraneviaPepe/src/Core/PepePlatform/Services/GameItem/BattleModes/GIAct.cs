/*
 * Client model of an act built from a TAct transport object. It copies the act's instance limit
 * and cost item ids, registers the unlock requirements the act declares with the campaign base
 * class, and keeps a table from stage reference to weight. Copy later refreshes an existing
 * instance from a newer GIAct in place, so code holding this object or its StagePriority
 * dictionary sees the new values.
 */
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes.Requirements;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Transport.Data.Game.Item.Battle.Campaign.V2;
using Pepe.Client.Services.Transport.Data.Prioritization;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes
{
    public class GIAct : GIBaseCampaignItem
    {
        public short MaximumInstances { get; private set; }

        public string RefreshCostItemId { get; private set; }

        public string StageBattleCostItemId { get; private set; }

        public Dictionary<string,int> StagePriority { get; private set; }

        public override GameItemType Type
        {
            get { return GameItemType.Act; }
        }

        public GIAct(TAct obj)
            : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap, obj.LocalizationKeysMap)
        {
            MaximumInstances = obj.MaximumInstances;
            RefreshCostItemId = obj.RefreshCostItemId;
            StageBattleCostItemId = obj.StageBattleCostItemId;

            if (obj.LevelRequirement != null)
            {
                // Both level checks come from the same range: the below check uses its MinLevel
                // and the above check its MaxLevel. Registering them in this order makes the below
                // check win in GetFirstUnlockRequirement.
                RegisterUnlockRequirement(new BelowLevelRequirement(this, obj.LevelRequirement));
                RegisterUnlockRequirement(new AboveLevelRequirement(this, obj.LevelRequirement));
            }

            if (obj.RequiresPreviousCompletion)
            {
                RegisterUnlockRequirement(new MissingPreviousRequirement(this));
            }

            StagePriority = new Dictionary<string, int>();
            for (int i = 0; i < obj.Stages.Count; i++)
            {
                TSinglePrioritizedModelReference reference = obj.Stages[i];
                // Keys are stage model references, and a duplicate reference makes Add throw, so
                // the act cannot be built.
                StagePriority.Add(reference.ModelReference, reference.Weight);
            }
        }

        public override void Copy(GIModel newItem)
        {
            GIAct item = newItem as GIAct;
            if (item == null)
            {
                return;
            }

            MaximumInstances = item.MaximumInstances;
            RefreshCostItemId = item.RefreshCostItemId;
            StageBattleCostItemId = item.StageBattleCostItemId;
            // The dictionary is cleared and refilled rather than replaced, so its instance stays
            // the same.
            StagePriority.Clear();
            foreach (KeyValuePair<string,int> keyValue in item.StagePriority)
            {
                StagePriority.Add(keyValue.Key, keyValue.Value);
            }

            base.Copy(newItem);
        }
    }
}
