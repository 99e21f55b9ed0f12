/*
 * Client model of an alliance feature unlocker. The base takes id, name, required level and asset
 * map, and this class keeps the localization-key map.
 */
using System.Collections.Generic;
using Branevia.Pepe.Common.Localization;
using global::Pepe.Client.Services.Transport.Data.Game.Item.Feature.Alliance;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
	[System.Serializable]
	public class GIAllianceUnlocker : GIBaseItem, ILocalizableItem
	{
		private Dictionary<string, string> _localizationMap;

		public GIAllianceUnlocker(TAllianceFeature obj)
			: base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap)
		{
			_localizationMap = obj.LocalizationKeysMap;
		}

		public override GameItemType Type
		{
			get { return GameItemType.AllianceUnlocker; }
		}

		/// <summary>
		/// Returns an empty string when there is no map. Returns null when the key is absent,
		/// because TryGetValue leaves the out value at its default.
		/// </summary>
		public string GetLocalizationKey(string keyType)
		{
			if (_localizationMap == null)
			{
				return string.Empty;
			}

			string locKey;
			_localizationMap.TryGetValue(keyType, out locKey);
			return locKey;
		}
	}
}
