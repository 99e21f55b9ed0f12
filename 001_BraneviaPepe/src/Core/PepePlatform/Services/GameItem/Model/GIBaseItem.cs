using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.AssetMapHolder;
using global::Pepe.Client.Services.Transport.Data.Game.Config.Asset;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
	/// <summary>
	/// Base for catalogue items that have a required player level, an asset map and optional icons.
	/// </summary>
	[System.Serializable]
	public abstract class GIBaseItem : GIModel, IAssetMapHolder
	{
		public Sprite Icon;
		public Sprite SmallIcon;

		protected GIBaseItem(string id, string name, short requiredPlayerLevel, Dictionary<TEAssetType, string> assetsMap) : base(id, name)
		{
			RequiredPlayerLevel = requiredPlayerLevel;
			AssetsMap = GameItemUtilities.CreateAssetMap(assetsMap);
		}

		public short RequiredPlayerLevel { get; private set; }

		public string ItemName
		{
			get { return Name; }
		}

		public Dictionary<EAssetType, string> AssetsMap { get; private set; }

		/// <summary>
		/// Icons and the asset map are copied by reference, not duplicated; the id and name are not
		/// touched here.
		/// </summary>
		public override void Copy(GIModel newItem)
		{
			var item = newItem as GIBaseItem;
			if (item == null)
			{
				return;
			}

			Icon = item.Icon;
			SmallIcon = item.SmallIcon;
			RequiredPlayerLevel = item.RequiredPlayerLevel;
			AssetsMap = item.AssetsMap;
		}

		public override string ToString()
		{
			return string.Format("[GIBaseItem: RequiredPlayerLevel={0}]\n{1}", RequiredPlayerLevel, base.ToString());
		}
	}
}
