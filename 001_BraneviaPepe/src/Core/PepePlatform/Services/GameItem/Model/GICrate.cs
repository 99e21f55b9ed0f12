/*
 * Crate item model holding rarity, a resolved reward, a stealing bonus percentage, opening time in
 * milliseconds, a tier localization key and per-crate localization keys. The constructor looks the
 * reward id up among built rewards. When the transport tier is missing, it falls back to a fixed
 * tier key.
 */
using System.Collections.Generic;
using Branevia.Pepe.Common.Localization;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
	[System.Serializable]
	public class GICrate : GIBaseItem, ILocalizableItem
	{
		/// <summary>
		/// Used whenever the transport tier is null or empty.
		/// </summary>
		private const string _fallbackTierLocKey = "crate_tier_1";

		private Dictionary<string, string> _localizationMap;
		public ECrateRarity Rarity { get; private set; }

		public GIReward RewardReference { get; private set; }

		public double StealingBonusPercentage { get; private set; }

		public long TimeToOpenMillis { get; private set; }

		public string TierLocKey { get; private set; }

		public GICrate(Dictionary<string, GIReward> dataSource, global::Pepe.Client.Services.Transport.Data.Game.Item.Crate.TCrate obj)
			: base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap)
		{
			GIReward reward;
			// RewardReference stays null when there is no lookup, no reward id, or an id missing
			// from the lookup.
			if (dataSource != null &&
				obj.RewardReference != null &&
				dataSource.TryGetValue(obj.RewardReference, out reward))
			{
				RewardReference = reward;
			}

			StealingBonusPercentage = obj.StealingBonusPercentage;
			TimeToOpenMillis = obj.TimeToOpenMillis;
			Rarity = ThriftEnumConversion.ToECrateRarity(obj.Rarity);
			// Example: a tier of null or "" gives crate_tier_1, while a tier of "crate_tier_3" is
			// kept as it is.
			TierLocKey = string.IsNullOrEmpty(obj.Tier) ? _fallbackTierLocKey : obj.Tier;
			
			_localizationMap = obj.LocalizationKeysMap;
		}

		public override GameItemType Type
		{
			get { return GameItemType.Crate; }
		}

		/// <summary>
		/// An argument that is not a crate changes nothing. The reward and localization map are
		/// shared by reference with the source, and the base fields are copied last.
		/// </summary>
		public override void Copy(GIModel newItem)
		{
			var item = newItem as GICrate;
			if (item == null)
			{
				return;
			}

			Rarity = item.Rarity;
			RewardReference = item.RewardReference;
			StealingBonusPercentage = item.StealingBonusPercentage;
			TimeToOpenMillis = item.TimeToOpenMillis;
			_localizationMap = item._localizationMap;

			base.Copy(item);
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
