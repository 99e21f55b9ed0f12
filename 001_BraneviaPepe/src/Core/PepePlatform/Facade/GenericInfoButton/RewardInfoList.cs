using System;
using System.Collections.Generic;
using System.Linq;
using Frictionless;
using Pepe.Client.Services.Transport.InfoButton;

namespace Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton
{
    /// <summary>
    /// What a reward can give, as the server describes it: the entries always given, the groups of
    /// which one entry is given, the entries that may be given, the jackpot, and the odds of each.
    /// </summary>
    public class RewardInfoList : ICloneable
    {
        /// <summary>
        /// The id the reward was asked for by; RewardId is the id the server answered with.
        /// </summary>
        public string Id { get; private set; }
        public string RewardId { get; private set; }

        public List<RewardInfoItem> Guaranteed { get; private set; }
        public List<List<RewardInfoItem>> OneGuaranteed { get; private set; }
        public List<RewardInfoItem> Possible { get; private set; }
        public List<RewardInfoItem> Jackpot { get; private set; }

        public RewardInfoChanceGroup GuaranteedOdds
        {
            get { return Guaranteed.Count > 0 ? new RewardInfoChanceGroup(RewardInfoChanceType.Guaranteed, Guaranteed) : null; }
        }

        public List<RewardInfoChanceGroup> OneGuaranteedOdds
        {
            get { return OneGuaranteed.Select(g => new RewardInfoChanceGroup(RewardInfoChanceType.OneGuaranteed, g)).ToList(); }
        }

        public RewardInfoChanceGroup PossibleOdds
        {
            get { return Possible.Count > 0 ? new RewardInfoChanceGroup(RewardInfoChanceType.Possible, Possible) : null; }
        }

        public RewardInfoChanceGroup JackpotOdds
        {
            get { return Jackpot.Count > 0 ? new RewardInfoChanceGroup(RewardInfoChanceType.Jackpot, Jackpot) : null; }
        }

        public RewardInfoList(string id, TRewardInfo info)
        {
            var gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
            Id = id;
            RewardId = info.RewardId ?? id;
            Guaranteed = ToItems(info.Guaranteed, gameItemFacade);
            Possible = ToItems(info.Possible, gameItemFacade);
            Jackpot = ToItems(info.Jackpot, gameItemFacade);
            OneGuaranteed = info.OneGuaranteed != null
                ? info.OneGuaranteed.Select(g => ToItems(g, gameItemFacade)).ToList()
                : new List<List<RewardInfoItem>>();
        }

        private RewardInfoList()
        {
        }

        private static List<RewardInfoItem> ToItems(List<TRewardItem> items, GameItemFacade gameItemFacade)
        {
            return items != null ? items.Select(i => new RewardInfoItem(i, gameItemFacade)).ToList() : new List<RewardInfoItem>();
        }

        /// <summary>
        /// A copy with lists of its own, so entries can be added to it without changing this one.
        /// </summary>
        public object Clone()
        {
            return new RewardInfoList
            {
                Id = Id,
                RewardId = RewardId,
                Guaranteed = new List<RewardInfoItem>(Guaranteed),
                Possible = new List<RewardInfoItem>(Possible),
                Jackpot = new List<RewardInfoItem>(Jackpot),
                OneGuaranteed = OneGuaranteed.Select(g => new List<RewardInfoItem>(g)).ToList()
            };
        }
    }
}
