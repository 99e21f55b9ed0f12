/*
 * Flat copy of an alliance's settings taken from a PlayerItemAlliance inventory item.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;

namespace Branevia.Pepe.Assets.source.Core.PepePlatform.Facade
{
    public class AllianceData
    {
        public string UniqueId;
        public string Name;
        public string Description;
        public int MinLevel;
        public int MinTrophyCount;
        public string FlagSourceId;
        public string FlagPaletteId;

        /// <summary>
        /// Copies each value one to one, with the item's ItemId becoming UniqueId.
        /// </summary>
        public AllianceData(PlayerItemAlliance item) {
            UniqueId = item.ItemId;
            Name = item.Name;
            Description = item.Description;
            MinLevel = item.MinimumEntryLevel;
            MinTrophyCount = item.MinimumTrophyCount;
            FlagSourceId = item.FlagSourceId;
            FlagPaletteId = item.FlagPaletteId;
        }

        /// <summary>
        /// Leaves every string field null and both minimums at zero.
        /// </summary>
        public AllianceData() { }
    }
}
