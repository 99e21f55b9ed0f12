namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem
{
    /// <summary>
    /// The Client uses the NotificationsCategory set in the server itemconfiguration.xml
    /// (1st appearance of Type=LocalNotification).
    /// Ex. NotificationsCategory="TimedNotifications".
    /// The name of the notification categories is up to the server XML designer to determine.
    /// These enum values are here as convenience when dealing with known categories in
    /// the client code.
    /// </summary>
    public enum ELocalNotificationCategory
    {
    	CrateOpen,
    	Lapsed,
    	PVP,
    	CrateDelivery,
    	DailyMissions,
    	Energy,
    	CharacterTaskComplete,
    	CharacterTaskIdle,
    	CampaignEnergy,
    	LeaderboardPayout
    }
}
