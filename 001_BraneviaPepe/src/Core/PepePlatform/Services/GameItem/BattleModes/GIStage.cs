/*
 * Client model of a campaign stage built from a TStage. It records the battle and refresh costs,
 * the count toward the next stage, region and character requirements, reward references and their
 * hashes, and the per-period win limit. It also records auto-win permission, the defender list and
 * an injected skill. Copy overwrites these values in place from another GIStage.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes.Requirements;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Transport.Data.Game.Item.Battle.Campaign.V2;
using Pepe.Client.Services.Transport.Data.Game.Item.Battle.Campaign.V2.Stage;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes
{
    public class GIStage : GIBaseCampaignItem
    {
        /// <summary>
        /// This is a public field, unlike the other values, so any code can change it, and Copy
        /// overwrites it.
        /// </summary>
        public int BattleCost;

        public GIStage(TStage obj)
            : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap, obj.LocalizationKeysMap)
        {
            BattleCost = obj.BattleCost;
            RefreshCost = obj.RefreshCost;
            StartCountToNextStage = obj.StartCountToNextStage;
            RelatedRegion = obj.RelatedRegion;
            RequiredCharacters = obj.RequiredCharacters;
            InitialRewardReference = obj.InitialRewardReference;
            SubsequentRewardReference = obj.SubsequentRewardReference;
            InitialRewardHashReference = obj.InitialRewardHashReference;
            SubsequentHashReference = obj.SubsequentHashReference;
            // WinLimit comes from the source's allowed completions per period.
            WinLimit = obj.AllowedCompletionsInPeriod;
            IsAutoWinEnabled = obj.IsAutoWinEnabled;
            // Each source defender is wrapped in a GICampaignDefender in source order, with
            // capacity preset to the defender count.
            Defenders = new List<GICampaignDefender>(obj.Defenders.Count);
            for (int i = 0; i < obj.Defenders.Count; i++)
            {
                Defenders.Add(new GICampaignDefender(obj.Defenders[i]));
            }
            InjectedSkill = obj.InjectedSkill;
        }

        public override GameItemType Type
        {
            get { return GameItemType.Stage; }
        }

        public string InjectedSkill { get; private set; }

        public int RefreshCost { get; private set; }

        public int StartCountToNextStage { get; private set; }

        public int WinLimit { get; private set; }

        public bool IsAutoWinEnabled { get; private set; }

        public string SubsequentRewardReference { get; private set; }

        public string InitialRewardReference { get; private set; }

        public string SubsequentHashReference { get; private set; }

        public string InitialRewardHashReference { get; private set; }

        /// <summary>
        /// Publicly settable, so it can be changed after construction, but a later Copy replaces
        /// whatever was set.
        /// </summary>
        public string RelatedRegion { get; set; }

        /// <summary>
        /// Holds the source list itself, so changes to that list show through here.
        /// </summary>
        public List<string> RequiredCharacters { get; private set; }
		
        public List<GICampaignDefender> Defenders { get; private set; }

        public override void Copy(GIModel newItem)
        {
            GIStage item = newItem as GIStage;
            if (item == null)
            {
                return;
            }

            BattleCost = item.BattleCost;
            RefreshCost = item.RefreshCost;
            StartCountToNextStage = item.StartCountToNextStage;
            RelatedRegion = item.RelatedRegion;
            // The other stage's character list is shared, not duplicated.
            RequiredCharacters = item.RequiredCharacters;
            InitialRewardReference = item.InitialRewardReference;
            SubsequentRewardReference = item.SubsequentRewardReference;
            InitialRewardHashReference = item.InitialRewardHashReference;
            SubsequentHashReference = item.SubsequentHashReference;
            WinLimit = item.WinLimit;
            IsAutoWinEnabled = item.IsAutoWinEnabled;
            // The defender list instance is kept and refilled with the other stage's
            // GICampaignDefender objects, which both stages then share.
            Defenders.Clear();
            for (int i = 0; i < item.Defenders.Count; i++)
            {
                Defenders.Add(item.Defenders[i]);
            }
            InjectedSkill = item.InjectedSkill;
        }
    }
}
