/*
 * Token game item whose behaviour is converted from the transport enum through
 * ThriftEnumConversion and which keeps the record's localization key map. Copy takes the behaviour
 * and the key map, shared rather than cloned, from another token, then lets the base class copy
 * the rest; other model types are ignored. GetLocalizationKey returns an empty string without a
 * map and null for a missing key.
 */
using System;
using System.Collections.Generic;

using Branevia.Pepe.Common.Localization;

using Pepe.Client.Services.Transport.Data.Game.Item.Consumable.Token;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    [Serializable]
    public class GIToken : GIBaseItem, ILocalizableItem
    {
        public TokenBehaviour Behaviour { get; private set; }

        private Dictionary<string, string> _localizationMap;
        
        public GIToken(TToken obj) : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap)
        {
            this.Behaviour = ThriftEnumConversion.ToTokenBehaviour(obj.Behaviour);
            _localizationMap = obj.LocalizationKeysMap;

        }

        public override GameItemType Type
        {
            get { return GameItemType.Token; }
        }

        public override void Copy(GIModel newItem)
        {
            GIToken item = newItem as GIToken;

            if (item == null)
            {
                return;
            }
            Behaviour = item.Behaviour;
            _localizationMap = item._localizationMap;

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
