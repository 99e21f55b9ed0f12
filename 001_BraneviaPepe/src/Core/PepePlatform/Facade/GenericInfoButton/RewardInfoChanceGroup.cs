using System.Collections.Generic;

namespace Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton
{
    /// <summary>
    /// The odds of the entries of one group of a reward. A guaranteed entry always drops; one
    /// entry of a one-guaranteed group drops, and of the possible and jackpot groups each entry
    /// drops by its weight against the group's total weight.
    /// </summary>
    public class RewardInfoChanceGroup
    {
        public RewardInfoChanceType GroupType { get; private set; }
        public List<RewardInfoChance> Odds { get; private set; }

        public RewardInfoChanceGroup(RewardInfoChanceType groupType, List<RewardInfoItem> items)
        {
            GroupType = groupType;
            Odds = new List<RewardInfoChance>(items.Count);

            float totalWeight = 0;
            for (int i = 0; i < items.Count; i++)
            {
                totalWeight += items[i].Weight;
            }

            for (int i = 0; i < items.Count; i++)
            {
                float chance = groupType == RewardInfoChanceType.Guaranteed || totalWeight <= 0
                    ? 100f
                    : items[i].Weight * 100f / totalWeight;
                Odds.Add(new RewardInfoChance(items[i], chance));
            }
        }
    }
}
