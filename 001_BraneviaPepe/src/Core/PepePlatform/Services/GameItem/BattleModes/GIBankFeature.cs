/*
 * Client model of the bank-unlocking feature, built from a TBankFeature, exposing its item type
 * and localization keys.
 */
using System.Collections.Generic;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Transport.Data.Game.Item.Feature.Bank;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes
{
    public class GIBankFeature : GIBaseItem, ILocalizableItem
    {
        private Dictionary<string, string> _localizationMap;

        public GIBankFeature(TBankFeature tBankFeature) : base(tBankFeature.Id, tBankFeature.Name, tBankFeature.RequiredPlayerLevel,
            tBankFeature.AssetsMap)
        {
            _localizationMap = tBankFeature.LocalizationKeysMap;

        }

        public override GameItemType Type
        {
            get { return GameItemType.BankUnlocker; }
        }

        /// <summary>
        /// Returns an empty string when the item has no localization map at all, but null when the
        /// map exists and lacks keyType, so callers must handle both.
        /// </summary>
        public string GetLocalizationKey(string keyType)
        {
            if (_localizationMap == null)
            {
                return string.Empty;
            }
            string key;
            _localizationMap.TryGetValue(keyType, out key);
            return key;
        }
    }
}
