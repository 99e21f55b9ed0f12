/*
 * Client model of an account-experience consumable. The base class takes its id, name, required
 * level and asset map, and this class keeps the localization-key map.
 */
using System.Collections.Generic;
using Branevia.Pepe.Common.Localization;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
	[System.Serializable]
	public class GIAccountExperience : GIBaseItem, ILocalizableItem
	{
		private Dictionary<string, string> _localizationMap;

		public GIAccountExperience(
			global::Pepe.Client.Services.Transport.Data.Game.Item.Consumable.Experience.Account.TAccountExperience obj)
			: base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap)
		{
			_localizationMap = obj.LocalizationKeysMap;
		}

		public override GameItemType Type
		{
			get { return GameItemType.AccountExperience; }
		}

		/// <summary>
		/// Returns an empty string when no map was supplied. Returns null when the map lacks the
		/// key, because TryGetValue leaves the out value at its default.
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
