/*
 * Holds the data for one local notification and hands it to the native scheduler. The constructor
 * records the category and resolves the localization service. Setup must run before Schedule,
 * because Schedule does nothing until setup has completed. Setup fills every property from the
 * game-item notification and content, turning the timer into milliseconds and building the
 * localized message text.
 */
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Core.Mobile.Notification.Local
{
    public class BaseLocalNotification : ILocalNotification
    {
        #region Properties
        public ELocalNotificationCategory Category { get; private set; }
        public GILocalNotification Notification { get; private set; }
        public GINotificationContent Content { get; private set; }
        public int Id { get; private set; }
        public long Timer { get; private set; }
        public string Message { get; private set; }
        public string Title { get; private set; }
        public string DeepLink { get; private set; }
        #endregion

        #region Protected Fields
        protected readonly LocalizationService _localization;
        /// <summary>
        /// Set only at the end of Setup and read by Schedule.
        /// </summary>
        protected bool _setupCompleted;
        #endregion

        #region Constructor
        //----------------------------------------------------------------------
        internal BaseLocalNotification(ELocalNotificationCategory category)
        {
            Category = category;
            _localization = ServiceFactory.Instance.Resolve<LocalizationService>();
            _setupCompleted = false;
        }
        //----------------------------------------------------------------------
        #endregion

        #region Public Methods
        public void Setup(GILocalNotification notification, GINotificationContent content, int timer, string message)
        {
            Notification = notification;
            Content = content;
            Message = message;
            DeepLink = notification.DeepLink;
            // The timer arrives in seconds and is stored in milliseconds. The 1000L makes the
            // product a long, so 86400 becomes 86400000 without int arithmetic.
            Timer = timer * 1000L;
            // Id is the notification's category cast to int, so all notifications of one category
            // share an Id.
            Id = (int)notification.Category;
            // Every notification uses the application's product name as its title.
            Title = Application.productName;
            string textKey = LocalizationFacade.GetLocalizationKey(content, "DESCRIPTION", ServiceFactory.Instance.Resolve<AssetFacade>(), EAssetType.DescriptionKey);
            // The localized description is a format string whose {0} is the localized message; a
            // null message fills it with an empty string.
            Message = string.Format(_localization.Localize(textKey), message != null ? _localization.Localize(message) : string.Empty);
            _setupCompleted = true;
        }
        //----------------------------------------------------------------------
        public void Schedule()
        {
            // Calling Schedule before Setup is silently skipped.
            if (_setupCompleted)
            {
                Native.BraneviaNative.ScheduleNotification(Id, Timer, Title, Message, DeepLink);
            }
        }
        //----------------------------------------------------------------------
        #endregion
    }
}
