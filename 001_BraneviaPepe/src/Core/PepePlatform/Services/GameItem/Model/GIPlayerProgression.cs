/*
 * Holds the account progression config as four string references to curves, read from a transport
 * record when built. Each reference is taken unchanged from the matching curve field on the
 * record, and the item reports itself as PlayerProgression. Copy overwrites the four references
 * from another GIPlayerProgression and returns with no change for null or any other model type.
 */
using System;

using Pepe.Client.Services.Transport.Data.Game.Config.Account.Progression;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    [Serializable]
    public class GIPlayerProgression : GIConfig
    {

        public GIPlayerProgression(TAccountProgression obj) : base(obj.Id, obj.Name)
        {
            // ExperienceReference comes from the rewarded-level curve reference and
            // ActionReference from the action-points curve reference; the property names differ
            // from the source fields, so follow these lines rather than the names when mapping
            // them.
            ExperienceReference        = obj.RewardedLevelCurveReference;
            ActionReference            = obj.ActionPointsCurveReference;
            BattleEnergyReference      = obj.BattleEnergyCurveReference;
            CampaignEnergyReference    = obj.CampaignEnergyCurveReference;
        }

        public override GameItemType Type
        {
            get{ return GameItemType.PlayerProgression; }
        }

        public string ExperienceReference
        {
            get;
            private set;
        }

        public string ActionReference
        {
            get;
            private set;
        }

        public string CampaignEnergyReference
        {
            get;
            private set;
        }

        public string BattleEnergyReference
        {
            get;
            private set;
        }
        
        
        public override void Copy(GIModel newItem)
        {
            GIPlayerProgression item = newItem as GIPlayerProgression;

            if (item == null)
            {
                return;
            }
            ExperienceReference        = item.ExperienceReference;
            ActionReference            = item.ActionReference;
            BattleEnergyReference      = item.BattleEnergyReference;
            CampaignEnergyReference    = item.CampaignEnergyReference;
        }
    }

}
