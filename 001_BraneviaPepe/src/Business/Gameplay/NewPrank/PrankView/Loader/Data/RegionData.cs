/*
 * Pairs a region id with its RegionConfig, both fixed at construction.
 */
using Branevia.Pepe.Business.Gameplay.Prank.Data;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Data
{
    public class RegionData
    {
        public RegionData(string regionId, RegionConfig regionObject)
        {
            RegionId = regionId;
            RegionObject = regionObject;
        }

        public string RegionId { get; private set; }
        public RegionConfig RegionObject { get; private set; }
    }
}
