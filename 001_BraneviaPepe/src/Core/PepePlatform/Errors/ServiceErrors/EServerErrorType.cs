/*
 * Numeric result codes, one member per code, grouped by value into module blocks. Codes 0 and 1
 * are successes, client codes sit below 100, and the other modules take blocks starting at 1000,
 * 1100, 1200 and upward to 3000. Declaration order follows ascending value. Values are explicit
 * and leave gaps, so casting an integer with no member, such as 20 or 1039, still succeeds in C#
 * and yields an unnamed value for which Enum.IsDefined returns false. The underlying type is int,
 * and the largest member, 999999999, fits within its range.
 */
using System;

namespace Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors
{
	public enum EServerErrorType
	{
		/// <summary>
		/// The two success codes are 0 and 1. A default or unset value reads as Success, so an
		/// unset field cannot be told apart from a real success code.
		/// </summary>
		Success = 0,
		SuccessNoContent = 1,

		#region Errors from the "Client" module
        /// <summary>
        /// The client block spans 10 to 22 but has no member for 20, so a cast from 20 gives an
        /// unnamed value.
        /// </summary>
        ErrorMissingClientVersion        = 10,
        ErrorInvalidClientVersion        = 11,
        ErrorClientVersionNotSupported   = 12,
        /// <summary>
        /// The access token codes occupy 13 to 17: missing, invalid, expired, player id mapping and
        /// not found.
        /// </summary>
        ErrorMissingAccessToken          = 13,
        ErrorInvalidAccessToken          = 14,
        ErrorExpiredAccessToken          = 15,
        ErrorAccessTokenToPlayerId       = 16,
        ErrorAccessTokenNotFound         = 17,
        ErrorUnhandledRequestException   = 18,
        ErrorExponentialBackoffRequested = 19,
        ErrorClientMustForceUpdate       = 21,
        ErrorClientMaintenanceMode       = 22,

		#endregion
		#region Errors from the "Matchmaking" module
        /// <summary>
        /// Matchmaking uses sub-blocks: 1000 to 1005, 1010 to 1023 for the Es codes, 1030 to 1038,
        /// and then 1043 alone.
        /// </summary>
        ErrorMatchmakingInternal                     = 1000,
        ErrorMatchmakingPlayerNotFound               = 1001,
        ErrorMatchmakingNoOpponent                   = 1002,
        /// <summary>
        /// Codes 1003 to 1005 share their name endings with raid codes 1130 to 1132, so handling of
        /// missing battle energy or a missing battle config has two members to match in each case.
        /// </summary>
        ErrorMatchmakingNoBattleEnergy               = 1003,
        ErrorMatchmakingFailToFindBattleConfig       = 1004,
        ErrorMatchmakingFailToDeductBattleEnergy     = 1005,
        /// <summary>
        /// The Es sub-block runs 1010 to 1023 without gaps, fourteen codes in all.
        /// </summary>
        ErrorMatchmakingEsConnectingToServer         = 1010,
        ErrorMatchmakingEsConnectionRefused          = 1011,
        ErrorMatchmakingEsResponseTimeout            = 1012,
        ErrorMatchmakingEsServerIo                   = 1013,
        ErrorMatchmakingEsConnectionClosed           = 1014,
        ErrorMatchmakingEsCommandExecution           = 1015,
        ErrorMatchmakingEsInvalidServerResponse      = 1016,
        ErrorMatchmakingEsIndexNotFound              = 1017,
        ErrorMatchmakingEsInvalidIndexName           = 1018,
        ErrorMatchmakingEsDocumentAlreadyExists      = 1019,
        ErrorMatchmakingEsDocumentMissing            = 1020,
        ErrorMatchmakingEsVersionConflict            = 1021,
        ErrorMatchmakingEsClosed                     = 1022,
        ErrorMatchmakingEsInternal                   = 1023,
        /// <summary>
        /// Codes 1030 to 1038 are nine lookup and creation codes; 1039 to 1042 have no members.
        /// </summary>
        ErrorMatchmakingGetTargetLevel               = 1030,
        ErrorMatchmakingListTargetBanks              = 1031,
        ErrorMatchmakingGetSpecificBank              = 1032,
        ErrorMatchmakingBankRegionList               = 1033,
        ErrorMatchmakingGetTargetCrate               = 1034,
        ErrorMatchmakingGetCrateRevenge              = 1035,
        ErrorMatchmakingGetTargetDefender            = 1036,
        /// <summary>
        /// Codes 1037 and 1038 have raid block counterparts with different numbers: 1108 for
        /// revenge and 1107 for raid creation.
        /// </summary>
        ErrorMatchmakingCreateRevenge                = 1037,
        ErrorMatchmakingCreateRaid                   = 1038,
        ErrorMatchmakingPlayerInformationNotFound    = 1043,

		#endregion
		#region Errors from the "Raid" module
        /// <summary>
        /// Raid codes start at 1101, not 1100, and leave 1109, 1117 to 1119, 1124 and 1126 to 1129
        /// unassigned.
        /// </summary>
        ErrorRaidCrateAlreadyOpened                  = 1101,
        ErrorRaidFailToChangeCrateOwner              = 1102,
        ErrorRaidFailToAssignCrateToBank             = 1103,
        ErrorRaidFailToAssignDefendersToBank         = 1104,
        ErrorRaidFailToUpdatePlayerRaidState         = 1105,
        ErrorRaidFailToProcessReward                 = 1106,
        ErrorRaidFailToCreateRaid                    = 1107,
        ErrorRaidFailToCreateRevenge                 = 1108,
        /// <summary>
        /// Lookup failures run 1110 to 1115, and 1116 is an update failure.
        /// </summary>
        ErrorRaidFailToFindBankWithCrate             = 1110,
        ErrorRaidFailToFindCrate                     = 1111,
        ErrorRaidFailToFindPlayerRaid                = 1112,
        ErrorRaidFailToFindRaidBank                  = 1113,
        ErrorRaidFailToFindRaid                      = 1114,
        ErrorRaidFailToFindRevenge                   = 1115,
        ErrorRaidFailToUpdateRevenge                 = 1116,
        /// <summary>
        /// Codes 1120 to 1123 cover invalid states and invalid references; the timeout stands apart
        /// at 1125.
        /// </summary>
        ErrorRaidInvalidPlayerRaidState              = 1120,
        ErrorRaidInvalidRaidReference                = 1121,
        ErrorRaidInvalidRewardReference              = 1122,
        ErrorRaidInvalidPlayerRevengeState           = 1123,
        ErrorRaidStateTimeout                        = 1125,
        /// <summary>
        /// These three repeat, for raids, the matchmaking energy and config cases at 1003 to 1005.
        /// </summary>
        ErrorRaidNoBattleEnergy                      = 1130,
        ErrorRaidFailToFindBattleConfig              = 1131,
        ErrorRaidFailToDeductBattleEnergy            = 1132,
		#endregion
		#region Errors from the "Authentication" module
        /// <summary>
        /// Internal codes at 1000, 1200, 1700, 1800, 1900, 2000, 2200 and 2400 each open their
        /// block; authentication then runs to 1206 without gaps.
        /// </summary>
        ErrorAuthenticationInternal                  = 1200,
        ErrorAuthenticationMissingParameter          = 1201,
        ErrorAuthenticationRegisteringPlayer         = 1202,
        ErrorAuthenticationCreatingSession           = 1203,
        ErrorAuthenticationUnauthorized              = 1204,
        ErrorAuthenticationRetry                     = 1205,
        ErrorAuthenticationSavingPlayerInventory     = 1206,

		#endregion
		#region Errors from the "Player" module
        /// <summary>
        /// Missing parameter codes recur per module: 1201, 1300, 1701 and 2001.
        /// </summary>
        ErrorPlayerMissingParameter                  = 1300,
        ErrorPlayerGetPlayerFromId                   = 1301,
        ErrorPlayerChangeName                        = 1302,

		#endregion
		#region Errors from the "Social Integration" module
        /// <summary>
        /// Social integration uses 1400 to 1404; profile creation and deletion follow the two
        /// missing credential codes.
        /// </summary>
        ErrorSocialIntegrationMissingFbid            = 1400,
        ErrorSocialIntegrationMissingFbtoken         = 1401,
        ErrorSocialIntegrationBuildFbCredentials     = 1402,
        ErrorSocialIntegrationCreateProfile          = 1403,
        ErrorSocialIntegrationDeleteProfile          = 1404,

		#endregion
		#region Errors from the "Crate" module
        /// <summary>
        /// One Crate region holds two sub-blocks, assignment at 1500 to 1506 and unassignment at
        /// 1600 and 1601.
        /// </summary>
        ErrorAssignCrate                             = 1500,
        ErrorAssignCrateBankWithNoDefenders          = 1501,
        ErrorAssignCrateFailToUpdateBank             = 1502,
        ErrorAssignCrateFailAssignDefendersToBank    = 1503,
        /// <summary>
        /// A crate that is not found has three members in different blocks: 1504 here, 1111 for
        /// raids and 1808 for recipes.
        /// </summary>
        ErrorAssignCrateNotFound                     = 1504,
        ErrorAssignCrateInvalidState                 = 1505,
        /// <summary>
        /// Timeouts also appear three times: 1012, 1125 and 1506.
        /// </summary>
        ErrorAssignCrateTimeout                      = 1506,
        ErrorUnassignCrate                           = 1600,
        ErrorUnassignCrateFailToUpdateBank           = 1601,

		#endregion
		#region Errors from the "Model" module
        /// <summary>
        /// Model codes run 1700 to 1710 without gaps; 1704 to 1710 concern persistence listings and
        /// queries.
        /// </summary>
        ErrorModelInternal                           = 1700,
        ErrorModelMissingParameter                   = 1701,
        ErrorModelNotFound                           = 1702,
        ErrorModelSetResult                          = 1703,
        ErrorModelPersistenceListItems               = 1704,
        ErrorModelPersistenceListConfigs             = 1705,
        ErrorModelPersistenceListExternalPriceReferences = 1706,
        ErrorModelPersistenceGetPlayerItem           = 1707,
        ErrorModelListPersistenceQueryPlayerItem     = 1708,
        ErrorModelListPersistenceQueryPlayerConfig   = 1709,
        ErrorModelPersistenceListAssets              = 1710,

		#endregion
		#region Errors from the "Recipe" module
        /// <summary>
        /// Recipe codes fill 1800 to 1815, sixteen members, the longest gap-free run after the
        /// action block.
        /// </summary>
        ErrorRecipeInternal                          = 1800,
        ErrorRecipeInvalidParameters                 = 1801,
        ErrorRecipeGetRecipeProcessor                = 1802,
        ErrorRecipeGetModelAttributes                = 1803,
        ErrorRecipePersistence                       = 1804,
        ErrorRecipeCrateNotReady                     = 1805,
        ErrorRecipeContestedCrate                    = 1806,
        ErrorRecipeBlockedCrate                      = 1807,
        ErrorRecipeCrateNotFound                     = 1808,
        ErrorRecipeConsumeIngredient                 = 1809,
        ErrorRecipeGiveRewards                       = 1810,
        ErrorRecipeIngredientMissing                 = 1811,
        ErrorRecipeItemNotFound                      = 1812,
        ErrorRecipeNotApplicable                     = 1813,
        ErrorRecipePlayerItemNotFound                = 1814,
        ErrorRecipeProduceResults                    = 1815,

		#endregion
		#region Errors from the "Cleanup" module
        /// <summary>
        /// Cleanup codes cover 1900 to 1908 with no gaps.
        /// </summary>
        ErrorCleanupInternal                         = 1900,
        ErrorCleanupListBanks                        = 1901,
        ErrorCleanupUpdateDefenders                  = 1902,
        ErrorCleanupUpdateRevenge                    = 1903,
        ErrorCleanupUpdateRaidInvalidPlayerRaid      = 1904,
        ErrorCleanupUpdateRaidFindRevenge            = 1905,
        ErrorCleanupRaidFindCrateException           = 1906,
        ErrorCleanupRaidFindRaidException            = 1907,
        ErrorCleanupPersistenceRevengeFindCrateException = 1908,

		#endregion
		#region Errors from the "Action" module
        /// <summary>
        /// Action codes run 2000 to 2020 without gaps, twenty-one members, the longest unbroken run
        /// in the enum.
        /// </summary>
        ErrorActionInternal                          = 2000,
        ErrorActionMissingParameter                  = 2001,
        ErrorActionPersistence                       = 2002,
        ErrorActionAccountProgressionRetrieval       = 2003,
        ErrorActionActionListEmpty                   = 2004,
        ErrorActionActionNotFound                    = 2005,
        ErrorActionActionPointsCurveInvalid          = 2006,
        ErrorActionHouseListEmpty                    = 2007,
        ErrorActionIncorrectHouseLevel               = 2008,
        /// <summary>
        /// Invalid reward ids have two members, 2009 here and 2204 for goals, and so do reward
        /// processing failures, at 2020 and 2209.
        /// </summary>
        ErrorActionInvalidRewardId                   = 2009,
        ErrorActionLEvelCurveRetrival                = 2010,
        ErrorActionNoCharacterHouses                 = 2011,
        ErrorActionNotEnoughActionPoints             = 2012,
        ErrorActionPlayerAccountProgressionRetrieval = 2013,
        ErrorActionPlayerActionNotFound              = 2014,
        ErrorActionPlayerActionNotReady              = 2015,
        ErrorActionCharacterBusy                     = 2016,
        ErrorActionCharacterNotFound                 = 2017,
        ErrorActionCharacterNotValid                 = 2018,
        ErrorActionPlayerHouseListInconsistent       = 2019,
        ErrorActionRewardProcessing                  = 2020,

		#endregion
		#region Errors from the "Titan" module
        /// <summary>
        /// Codes 2100 to 2102 hold the three Titan codes.
        /// </summary>
        ErrorTitanRegister                           = 2100,
        ErrorTitanInvalidToken                       = 2101,
        ErrorTitanUpdateDeviceToken                  = 2102,

		#endregion
		#region Errors from the "Goals" module
        /// <summary>
        /// Goal codes run 2200 to 2209 without gaps.
        /// </summary>
        ErrorGoalsInternal                           = 2200,
        ErrorGoalsInvalidPlayerId                    = 2201,
        ErrorGoalsInvalidGoalId                      = 2202,
        ErrorGoalsInvalidContextId                   = 2203,
        ErrorGoalsInvalidRewardId                    = 2204,
        ErrorGoalsGoalNotFound                       = 2205,
        ErrorGoalsNotClaimable                       = 2206,
        ErrorGoalsPersistence                        = 2207,
        ErrorGoalsPlayerNotFound                     = 2208,
        ErrorGoalsRewardProcessing                   = 2209,

        #endregion
        #region Errors from the "Player Bank Service" module
        /// <summary>
        /// The bank and push notification blocks each hold two codes: 2300 and 2301, and 2400 and
        /// 2401.
        /// </summary>
        ErrorPlayerBankServiceBankNotFound           = 2300,
        ErrorPlayerBankServicePersistenceGetBank     = 2301,

        #endregion
        #region Errors from the "Push Notification" module
        ErrorPushNotificationInternal                = 2400,
        ErrorPushNotificationTokenNotFound           = 2401,

        #endregion
        #region Errors from the "Battle Log" module
        /// <summary>
        /// Battle log codes jump to 3000, leaving 2402 to 2999 with no members.
        /// </summary>
        ErrorBattleLogFailedToClaimReward            = 3000,
        ErrorBattleLogEntryNotFound                  = 3001,
        ErrorBattleLogFailedToRemoveEntry            = 3002,
        ErrorBattleLogMissingId                      = 3003,
#endregion
        #region Errors from the "Tutorial Complete" module
        /// <summary>
        /// The tutorial block holds one code, 3023, which leaves 3004 to 3022 unassigned.
        /// </summary>
        ErrorTutorialCompleteInvalidRequest          = 3023,
        #endregion

        /// <summary>
        /// The largest value lies far outside every module block shown, so it overlaps none of
        /// them, and it still fits in int.
        /// </summary>
        ErrorUnmappedErrorInServiceErrorFactory      = 999999999

	}
}
