/*
 * Abstract base for building items. It adds a list of related region ids, and each concrete
 * building must name its subtype.
 */
using System.Collections.Generic;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
	[System.Serializable]
	public abstract class GIBuilding : GIBaseItem
	{
		/// <summary>
		/// Stored as given, so this model shares the caller's list.
		/// </summary>
		public readonly List<string> RelatedRegionList;

		protected GIBuilding(string id, string name, short requiredPlayerLevel, List<string> relatedRegionList, Dictionary<global::Pepe.Client.Services.Transport.Data.Game.Config.Asset.TEAssetType, string> assetsMap) : base(id, name, requiredPlayerLevel, assetsMap)
		{
			RelatedRegionList = relatedRegionList;
		}

		/// <summary>
		/// The generic building type. A subclass can override it with a more specific one, as the
		/// bank building does.
		/// </summary>
		public override GameItemType Type
		{
			get { return GameItemType.Building; }
		}

		public abstract EBuildingSubtype SubType { get; }
	}
}
