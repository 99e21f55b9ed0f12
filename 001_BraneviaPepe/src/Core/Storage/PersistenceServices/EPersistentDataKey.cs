/*
 * Keys for persisted client values, numbered by declaration order from AccountOwner at zero;
 * inserting or reordering entries changes the numbers of all later keys.
 */
namespace Branevia.Pepe.Core.Storage.PersistenceServices
{
	public enum EPersistentDataKey
	{
		AccountOwner,
		AccountUserId,
		AccountUserPass,
		ConfigDefaultLanguage,
		ConfigBattleSpeed,
		TutorialCompletedStepsIds,
		TutorialState,
		PlayerNameSet,
		CoppaSelectedAge,
		AssetBundleVersion, // CLIENT PROTOCOL
		DismissedManualClaimCharacters,
		EnableSound,
		EnableNotification,
		SocialLogin,
		NotificationPermission,
		DeviceToken,
		InterstitialAppearances,
        AssetFileSystemVersion, // CLIENT PROTOCOL
        LastAttackers,
        ClientVersion,
        BundlesVersion,
        BundleBaseUrl,
        BattleModesBadgeData,
        LeaderboardsBadgeData,
        StoreBadgeData,
        GachaBadgeData,
        PlayerTitles,
	}
}
