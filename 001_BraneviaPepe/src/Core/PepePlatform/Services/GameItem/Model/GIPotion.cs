/*
 * Game item for a potion that carries an experience-point value and localization keys from its
 * transport record. The parameterless constructor makes a blank item with empty id and name, level
 * -1 and no assets, which Copy can then fill from another potion, sharing that potion's key map
 * rather than cloning it. GetLocalizationKey returns an empty string when no map is set and null
 * when the key is absent.
 */
using System;
using System.Collections.Generic;

using Branevia.Pepe.Common.Localization;

using Pepe.Client.Services.Transport.Data.Game.Item.Consumable.Potion;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    [Serializable]
    public class GIPotion : GIBaseItem, ILocalizableItem
    {
        public int ExperiencePoints { get; private set; }
        
        private Dictionary<string, string> _localizationMap;

        public GIPotion() : base(String.Empty, String.Empty, -1, null) { }

        public GIPotion(TPotion obj) : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap)
        {
            ExperiencePoints = obj.ExperiencePoints;
            _localizationMap = obj.LocalizationKeysMap;
        }

        public override GameItemType Type
        {
            get { return GameItemType.Potion; }
        }

        public override void Copy(GIModel newItem)
        {
            GIPotion item = newItem as GIPotion;

            if (item == null)
            {
                return;
            }
            ExperiencePoints    = item.ExperiencePoints;
            _localizationMap    = item._localizationMap;

            base.Copy(item);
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
