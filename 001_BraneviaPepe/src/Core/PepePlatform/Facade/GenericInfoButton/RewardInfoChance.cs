namespace Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton
{
    /// <summary>
    /// The odds of one entry: its amount range and the chance, in percent, that it drops.
    /// </summary>
    public class RewardInfoChance
    {
        public RewardInfoItem Item { get; private set; }
        public int Min { get; private set; }
        public int Max { get; private set; }
        public float Chance { get; private set; }

        public RewardInfoChance(RewardInfoItem item, float chance)
        {
            Item = item;
            Min = item.Drop.Min;
            Max = item.Drop.Max;
            Chance = chance;
        }
    }
}
