/*
 * Plain data for a gacha region, with Wedges starting as ten null slots.
 */
namespace Branevia.Pepe.Business.Gameplay.Gacha
{
    public class GachaRegion
    {
        public string Id;
        public string Name;
        public string RegionId;
        public string RegionName;
        public string ImageUrl;
        public string[] Wedges = new string[10];
    }
}
