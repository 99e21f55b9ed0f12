/*
 * Holds a local notification config: deep link, priority, a category converted from the transport
 * enum, and a list of config ids. Copy takes these four fields from another local notification.
 */
using System.Collections.Generic;
using Pepe.Client.Services.Transport.Data.Game.Config.Notification.Local;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    /// <summary>
    /// item data model for local notifications
    /// </summary>
    [System.Serializable]
    public class GILocalNotification : GIConfig
    {
        public GILocalNotification(TLocalNotification obj)
        : base(obj.Id, obj.Name)
        {
            DeepLink = obj.DeepLink;

            NotificationConfigList = obj.NotificationConfigList;

            Priority = obj.Priority;

            // The category is stored after conversion through ThriftEnumConversion, not as the
            // transport value.
            Category = ThriftEnumConversion.ToELocalNotificationCategory(obj.Category);
        }

        override public GameItemType Type
        {
            get { return GameItemType.LocalNotification; }
        }

        public int Priority { get; private set; }

        public string DeepLink { get; private set; }

        public ELocalNotificationCategory Category { get; private set; }

        public List<string> NotificationConfigList { get; private set; }

        public override void Copy(GIModel newItem)
        {
            GILocalNotification item = newItem as GILocalNotification;

            if (item != null)
            {
                DeepLink = item.DeepLink;

                // The config id list is shared with the source item.
                NotificationConfigList = item.NotificationConfigList;

                Priority = item.Priority;

                Category = item.Category;
            }
        }
    }
}
