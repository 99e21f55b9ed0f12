/*
 * Turns a transport generic item into a game item that resolves to a different item reference
 * depending on the item asking. Each override maps an override reference to the item ids it
 * applies to. GetOverrideForItem searches those lists and falls back to DefaultItemReference. The
 * localization map works like the other localizable items.
 */
using System.Collections.Generic;
using Branevia.Pepe.Common.Localization;
using Pepe.Client.Services.Transport.Data.Game.Item.Generic;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    [System.Serializable]
    public class GIGenericItem : GIBaseItem, ILocalizableItem
    {
        private Dictionary<string, string> _localizationMap;
        
        public GIGenericItem(TGenericItem ingredient)
        : base(ingredient.Id, ingredient.Name, ingredient.RequiredPlayerLevel, ingredient.AssetsMap)
        {
            DefaultItemReference = ingredient.DefaultItemReference;

            Overrides = new Dictionary<string, List<string>>();

            // A null override list leaves Overrides empty, so every lookup returns the default.
            if (ingredient.GenericItemOverrideList != null)
            {
                for (int i = 0; i < ingredient.GenericItemOverrideList.Count; i++)
                {
                    TGenericItemOverride tGenericItemOverride = ingredient.GenericItemOverrideList[i];

                    // Add throws if two overrides name the same override reference.
                    Overrides.Add(
                        tGenericItemOverride.OverrideItemReference,
                        tGenericItemOverride.ApplicableToReferences
                    );
                }
            }

            _localizationMap = ingredient.LocalizationKeysMap;
        }

        /// <summary>
        /// Chosen item without considering overrides
        /// </summary>
        public string DefaultItemReference { get; private set; }

        /// <summary>
        /// Key - OverrideItemReference, Value - A list of reference ids
        /// </summary>
        public Dictionary<string, List<string>> Overrides { get; private set; }

        public override GameItemType Type
        {
            get { return GameItemType.Unknown; }
        }

        public override void Copy(GIModel newItem)
        {
            GIGenericItem item = newItem as GIGenericItem;

            if (item != null)
            {
                DefaultItemReference = item.DefaultItemReference;
                // Overrides and the localization map are shared with the source item.
                Overrides = item.Overrides;
                _localizationMap = item._localizationMap;
                
                base.Copy(item);
            }
        }

        /// <summary>
        /// Get the item override for the given item id, or the default item reference if none applies
        /// </summary>
        public string GetOverrideForItem(string itemId)
        {
            // The search is a linear scan. If an id is in several lists, the first key found in
            // dictionary order wins. For example, with {"B": ["x","y"]} and default "A", "y" gives
            // "B" and "z" gives "A".
            foreach (var kvp in Overrides)
            {
                if (kvp.Value.Contains(itemId))
                {
                    return kvp.Key;
                }
            }

            return DefaultItemReference;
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
