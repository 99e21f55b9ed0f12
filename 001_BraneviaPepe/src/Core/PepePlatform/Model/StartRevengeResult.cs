/*
 * Pairs the raid item returned when a revenge starts with an integer seed, both fixed at
 * construction.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;

namespace Branevia.Pepe.Core.PepePlatform.Model
{
    public class StartRevengeResult
    {
        public readonly PlayerItemRaid Raid;
        public readonly int Seed;

        public StartRevengeResult(PlayerItemRaid raid, int seed)
        {
            Raid = raid;
            Seed = seed;
        }
    }
}
