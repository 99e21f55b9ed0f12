/*
 * Client model of the competitive-play unlocking feature, built from a TCompetitivePlayFeature,
 * exposing its item type and localization keys.
 */
using System.Collections.Generic;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Transport.Data.Game.Item.Feature.Battle.Competitive;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes
{
    public class GICompetitivePlayFeature : GIBaseItem, ILocalizableItem
    {
        private Dictionary<string, string> _localizationMap;

        public GICompetitivePlayFeature(TCompetitivePlayFeature obj) : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap)
        {
            // Keeps the source map itself, not a copy, so later changes to it show through here.
            _localizationMap = obj.LocalizationKeysMap;
        }

        public override GameItemType Type
        {
            get { return GameItemType.CompetitivePlayUnlocker; }
        }

        /// <summary>
        /// Gives an empty string when no map was supplied, and null when the map lacks keyType.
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
