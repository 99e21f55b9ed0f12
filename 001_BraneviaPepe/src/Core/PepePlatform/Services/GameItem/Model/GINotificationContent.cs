/*
 * Turns a transport notification content record into a game item that only adds a localization key
 * map. The map is set once in the constructor and read by GetLocalizationKey.
 */
using System.Collections.Generic;
using Branevia.Pepe.Common.Localization;
using Pepe.Client.Services.Transport.Data.Game.Item.Notification;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    /// <summary>
    /// item data model for notification content
    /// </summary>
    [System.Serializable]
    public class GINotificationContent : GIBaseItem, ILocalizableItem
    {
        /// <summary>
        /// Because the field is readonly, no method in this class can replace the map after
        /// construction.
        /// </summary>
        private readonly Dictionary<string, string> _localizationMap;
        
        public GINotificationContent(TNotificationContent obj)
        : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap)
        {
            _localizationMap = obj.LocalizationKeysMap;
        }

        override public GameItemType Type
        {
            get { return GameItemType.NotificationContent; }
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
