/*
 * Message carrying the gacha tag that GachaRegionSelector compares with each region view to pick a
 * scroll target.
 */
namespace Branevia.Pepe.Business.UI.Gacha
{
	public class GachaRegionSelectorEvent
	{
		public string GachaTag;
	}
}
