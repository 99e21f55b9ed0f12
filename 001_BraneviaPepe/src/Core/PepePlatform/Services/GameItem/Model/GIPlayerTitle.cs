/*
 * Builds a player title from a transport record, resolving its display text once at construction
 * through the localization service and keeping the raw key map for later lookups. Titles are
 * ordered by priority through CompareTo, and Copy transfers identity, priority and text before
 * handing the rest to the base class.
 */
using System;
using System.Collections.Generic;

using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Facade;

using Pepe.Client.Services.Transport.Data.Game.Item.GameTitle;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    public class GIPlayerTitle : GIBaseItem, IComparable<GIPlayerTitle>, ILocalizableItem
    {
        public string Title;
        private Dictionary<string, string> _localizationMap;
        private int _priority;

        public GIPlayerTitle(TGameTitle obj, LocalizationService localizationService) : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap)
        {
            this._priority = obj.Priority;
            _localizationMap = obj.LocalizationKeysMap;

            string titleKey;

            // Title stays null when the record has no key map or the map has no "TITLE" entry; it
            // is only assigned here and in Copy.
            if (obj.LocalizationKeysMap != null && obj.LocalizationKeysMap.TryGetValue("TITLE", out titleKey))
            {
                Title = localizationService.Localize(titleKey);
            }
        }

        public override GameItemType Type
        {
            get { return GameItemType.PlayerTitle; }
        }

        public override void Copy(GIModel newItem)
        {
            GIPlayerTitle item = newItem as GIPlayerTitle;

            if (item != null)
            {
                Id          = item.Id;
                Name        = item.Name;
                _priority   = item._priority;
                Title       = item.Title;
            }
            base.Copy(newItem);
        }

        /// <summary>
        /// Ascending by priority: a smaller priority sorts first, equal priorities give 0, and a
        /// null other also gives 0. For example, this priority 2 against other priority 5 gives -1.
        /// </summary>
        public int CompareTo(GIPlayerTitle other)
        {
            int result = 0;

            if (other != null)
            {
                if (other._priority < this._priority)
                {
                    result = 1;
                }
                else if (other._priority > this._priority)
                {
                    result = -1;
                }
            }
            return result;
        }
        
        public string GetLocalizationKey(string keyType)
        {
            // A missing map yields an empty string, but a map without the key yields null from
            // TryGetValue, so callers see either value for "no key".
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
