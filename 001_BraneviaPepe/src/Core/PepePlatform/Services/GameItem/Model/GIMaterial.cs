/*
 * Turns a transport material into a game item that carries only a localization key map beyond the
 * base data. Copy takes the map from another material before calling the base copy.
 * GetLocalizationKey reads from that map.
 */
using System.Collections.Generic;
using Branevia.Pepe.Common.Localization;
using Pepe.Client.Services.Transport.Data.Game.Item.Consumable.Resource.QualifiedResource.Material;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    /// <summary>
    /// item data model for material types
    /// </summary>
    [System.Serializable]
    public class GIMaterial : GIBaseItem, ILocalizableItem
    {
        private Dictionary<string, string> _localizationMap;
        
        public GIMaterial(TMaterial obj)
        : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap)
        {
            // The map is stored by reference.
            _localizationMap = obj.LocalizationKeysMap;
        }

        override public GameItemType Type
        {
            get { return GameItemType.Material; }
        }

        public override void Copy(GIModel newItem)
        {
            GIMaterial item = newItem as GIMaterial;

            if (item != null)
            {
                _localizationMap = item._localizationMap;
                // newItem is the same object as item here, and it has already been checked to be a
                // GIMaterial.
                base.Copy(newItem);
            }
        }
        
        public string GetLocalizationKey(string keyType)
        {
            if (_localizationMap == null)
            {
                return string.Empty;
            }

            // A missing key gives null, while a missing map gives string.Empty.
            _localizationMap.TryGetValue(keyType, out string keyValue);

            return keyValue;
        }
    }
}
