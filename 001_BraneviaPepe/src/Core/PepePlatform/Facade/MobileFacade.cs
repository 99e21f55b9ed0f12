/*
 * Wraps device-level services: Google Play and Game Center sign-in details, local notifications,
 * the sound preference in PlayerPrefs, and the screen sleep policy. The constructor subscribes to
 * the state manager so each game state change updates the sleep timeout, and the finalizer removes
 * that handler. Setting up default notifications, scheduling one and cancelling one category reach
 * NotificationManager only once the on-rails tutorial is completed. Turning notifications off
 * cancels all of them whatever the tutorial state.
 */
using Branevia.Pepe.Core.Mobile.Notification;
using Branevia.Pepe.Core.Mobile.Social;
using Branevia.Pepe.Core.Storage.PersistenceServices;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.Notification;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Facade
{
	public class MobileFacade
	{
	    private readonly PepeStateManager _pepeStateManager;
        private readonly NotificationManager _notificationManager;

		public MobileFacade(PepeStateManager pepeStateManager)
		{
		    _pepeStateManager = pepeStateManager;
            _notificationManager = new NotificationManager();
            // The sleep timeout is first set on the next state change, not when the facade is
            // built.
            _pepeStateManager.OnStateChange += OnStateChange;
		}

        public bool BlockAndroidBackButton { get; set; }

        // The player of a social account found for this device, which the player may recover, and the request to sign in to it.
        public bool PlayerHasAccountToRecover { get; private set; }
        public int PlayerLevel { get; private set; }
        public string PlayerName { get; private set; }
        public bool SocialLogin { get; set; }

        /// <summary>
        /// The flag is raised only after name and level are stored, and this class never sets it
        /// back to false.
        /// </summary>
        public void SetRecoverAccountData(string playerName, int playerLevel)
        {
            PlayerName = playerName;
            PlayerLevel = playerLevel;
            PlayerHasAccountToRecover = true;
        }

        // The platform sign-ins (Google Play, Game Center) that the online account service logs in and binds with.
        private readonly GooglePlaySocial _googlePlaySocial = new GooglePlaySocial();
        private readonly GameCenterSocial _gameCenterSocial = new GameCenterSocial();

        /// <summary>
        /// Reflects the Google Play sign-in only; Game Center state is not part of it.
        /// </summary>
        public ESocialConnectionState ConnectionState => _googlePlaySocial.ConnectionState;
        public string GetGoogleUserId() => _googlePlaySocial.UserId;
        public string GetGoogleAccessToken() => _googlePlaySocial.AccessToken;
        public void GenerateNewAccessToken(System.Action<bool> callback) => _googlePlaySocial.GenerateNewAccessToken(callback);
        public string GetAppleUserId() => _gameCenterSocial.GetUserId();
        public string GetAppleSalt() => _gameCenterSocial.GetSalt();
        public string GetAppleSignature() => _gameCenterSocial.GetSignature();
        public long GetAppleTimestamp() => _gameCenterSocial.GetTimestamp();
        public string GetApplePublicKeyUrl() => _gameCenterSocial.GetPublicKeyUrl();
        public string GetDeviceToken() => _notificationManager.DeviceToken;


        /// <summary>
        /// Reads default to true when nothing was stored yet; each write calls Save straight after
        /// SetBool.
        /// </summary>
        public bool EnableSound
        {
            get => PlayerPrefsPersistenceService.GetBool(EPersistentDataKey.EnableSound, true);
            set
            {
                PlayerPrefsPersistenceService.SetBool(EPersistentDataKey.EnableSound, value);
                PlayerPrefsPersistenceService.Save();
            }
        }

        public bool EnableNotification => _notificationManager.EnableNotification;

        ~MobileFacade()
        {
	        _pepeStateManager.OnStateChange -= OnStateChange;
        }

        void OnStateChange(GameState oldState, GameState newState)
        {
            // In CityBuilder the device's own sleep setting applies; in any other GameState the
            // screen is kept awake with NeverSleep.
            Screen.sleepTimeout = newState == GameState.CityBuilder ? SleepTimeout.SystemSetting : SleepTimeout.NeverSleep;
        }

#region --- Local Notification ---

        public void SetupDefaultNotifications()
        {
            var tutorialFacade = ServiceFactory.Instance.Resolve<TutorialFacade>();
            // Until the on-rails tutorial is completed this call does nothing.
            if (!tutorialFacade.OnRailsTutorialCompleted)
            {
                return;
            }

            _notificationManager.SetupDefaultNotifications();
        }

        /// <summary>
        /// timer defaults to 0 and message to null; both go to the manager unchanged, behind the
        /// same tutorial gate as SetupDefaultNotifications.
        /// </summary>
        public void ScheduleNotification(ELocalNotificationCategory category, int timer = 0, string message = null)
        {
            var tutorialFacade = ServiceFactory.Instance.Resolve<TutorialFacade>();
            if (!tutorialFacade.OnRailsTutorialCompleted)
            {
                return;
            }

            _notificationManager.ScheduleNotification(category, timer, message);
        }

        public void SetEnableNotifications(bool enableNotification)
        {
            _notificationManager.EnableNotification = enableNotification;

            // Disabling cancels every pending notification; enabling schedules nothing here.
            if (!enableNotification)
            {
                CancelNotifications();
            }
        }

        public void CancelNotification(ELocalNotificationCategory category)
        {
            // Same tutorial gate: before completion no category is cancelled.
            var tutorialFacade = ServiceFactory.Instance.Resolve<TutorialFacade>();
            if (!tutorialFacade.OnRailsTutorialCompleted)
            {
                return;
            }
            _notificationManager.CancelNotification(category);
        }

        /// <summary>
        /// Not gated by the tutorial, so SetEnableNotifications(false) cancels even before the
        /// tutorial is done.
        /// </summary>
        public void CancelNotifications()
        {
            _notificationManager.CancelNotifications();
        }

        public void UpdatePushNotificationInfo()
        {
            // A new NotificationService is made on every call; it gets the current enable flag and
            // an empty string as second argument.
            NotificationService notificationService = new NotificationService();
            notificationService.SetPushNotificationInfo(_notificationManager.EnableNotification, string.Empty);
        }

        public void EnableNotificationForTheFirstTime()
        {
            // Acts only while HasNotificationData is false, and then enables through
            // SetEnableNotifications.
            if (!_notificationManager.HasNotificationData)
            {
                SetEnableNotifications(true);
            }
        }
#endregion

        public static string GetClientVersion()
        {
            // Joins app version and native build number with a dot, e.g. version 1.4.0 and build
            // 57 give 1.4.0.57.
            return $"{Application.version}.{NativeInfo.GetAppBuildNumber()}";
        }
    }
}
