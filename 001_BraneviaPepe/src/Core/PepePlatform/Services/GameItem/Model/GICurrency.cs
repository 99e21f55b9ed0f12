/*
 * Turns a transport currency record into a game item. The constructor passes id, name, level and
 * assets to GIBaseItem, converts the currency behaviour and keeps the localization key map. Copy
 * takes those values from another GICurrency, and GetLocalizationKey looks keys up in the kept
 * map.
 */
using System.Collections.Generic;
using Pepe.Client.Services.Transport.Data.Game.Item.Consumable.Resource.Currency;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    /// <summary>
    /// item data model for currency types
    /// </summary>
    [System.Serializable]
    public class GICurrency : GIBaseItem, Branevia.Pepe.Common.Localization.ILocalizableItem
    {
        private Dictionary<string, string> _localizationMap;

        public GICurrency(TCurrency obj)
        : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap)
        {
            Behaviour = ThriftEnumConversion.ToCurrencyBehaviour(obj.CurrencyBehaviour);

            // The map is stored by reference, so later changes to the record's dictionary show up
            // here.
            _localizationMap = obj.LocalizationKeysMap;
        }

        override public GameItemType Type
        {
            get { return GameItemType.Currency; }
        }

        public CurrencyBehaviour Behaviour { get; private set; }

        public override void Copy(GIModel newItem)
        {
            // An argument of any other type makes the cast give null, so the item stays unchanged.
            GICurrency item = newItem as GICurrency;

            if (item != null)
            {
                Behaviour = item.Behaviour;

                _localizationMap = item._localizationMap;

                base.Copy(item);
            }
        }

        public string GetLocalizationKey(string keyType)
        {
            if (_localizationMap == null)
            {
                return string.Empty;
            }

            // String.Empty is returned only when there is no map at all; a missing key leaves
            // keyValue at its default, so the result is null.
            _localizationMap.TryGetValue(keyType, out string keyValue);

            return keyValue;
        }
    }
}
