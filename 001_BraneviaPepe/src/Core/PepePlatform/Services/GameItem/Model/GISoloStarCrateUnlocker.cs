/*
 * Game item for the solo star crate feature that adds only a localization key map to the base
 * fields of its transport record. It has no Copy override, so copying runs in the base class,
 * which cannot reach this private map. GetLocalizationKey returns an empty string when no map
 * exists and null when the map lacks the key.
 */
using System;
using System.Collections.Generic;

using Branevia.Pepe.Common.Localization;

using Pepe.Client.Services.Transport.Data.Game.Item.Feature.SoloCrate;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    [Serializable]
    public class GISoloStarCrateUnlocker : GIBaseItem, ILocalizableItem
    {
        private Dictionary<string, string> _localizationMap;
        
        public GISoloStarCrateUnlocker(TSoloCrateFeature obj) : base(obj.Id, obj.Name, obj.RequiredPlayerLevel,
            obj.AssetsMap)
        {
            _localizationMap = obj.LocalizationKeysMap;
        }
        
        public override GameItemType Type
        {
            get { return GameItemType.SoloStarCrateUnlocker; }
        }
        
        public string GetLocalizationKey(string keyType)
        {
            if (_localizationMap == null)
            {
                return string.Empty;
            }
            string localizedText;
            _localizationMap.TryGetValue(keyType, out localizedText);
            return localizedText;
        }
    }
}
