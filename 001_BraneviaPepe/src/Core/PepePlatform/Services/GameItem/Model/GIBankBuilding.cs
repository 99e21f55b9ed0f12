/*
 * Bank building model. It passes id, name, level, related regions and asset map to the building
 * base, and reports the Bank subtype and the BuildingBank item type.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
	[System.Serializable]
	public class GIBankBuilding : GIBuilding
	{
		/// <summary>
		/// Placeholder with empty id and name, level -1, and no region list.
		/// </summary>
		public GIBankBuilding()
			: base(string.Empty, string.Empty, -1, null, null)
		{
		}

		public GIBankBuilding(
			global::Pepe.Client.Services.Transport.Data.Game.Item.Placeable.Building.Bank.TBank obj)
			: base(
			  obj.Id,
			  obj.Name,
			  obj.RequiredPlayerLevel,
			  obj.RelatedRegionList,
			  obj.AssetsMap)
		{
		}

		public override EBuildingSubtype SubType
		{
			get { return EBuildingSubtype.Bank; }
		}

		public override GameItemType Type
		{
			get { return GameItemType.BuildingBank; }
		}
	}
}
