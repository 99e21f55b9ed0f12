/*
 * Behaviours an error can trigger, from logging a warning or showing a message to store failures,
 * bans, maintenance mode and forced updates.
 */
namespace Branevia.Pepe.Core.PepePlatform.Events
{
    public enum EErrorBehaviour
    {
        LogWarning = 0,
        Message = 1,
        CriticalError = 2,
        StoreError = 3,
        NetworkError = 4,
        ExpiredSession = 5,
        TimeIsUp = 6,
        AmendableError = 7,
        NotEnoughEnergy = 8,
        ForceUpdate = 9,
        BattleCrateNotAvailable = 10,
        MaintenanceMode = 11,
        StorageError = 12,
        CrateAlreadyOpened = 13,
        CrateAlreadyStolen = 14,
        StoreUserCancelled = 15,
        StoreExistingPurchasePending = 16,
        StorePaymentDeclined = 17,
        StoreProductUnavailable = 18,
        StorePurchasingUnavailable = 19,
        StoreSignatureInvalid = 20,
        StoreUnknownError = 21,
        RecipeIngredientMissing = 22,
        InboxMessageAlreadyExpired = 23,
        CrateUnderAttack = 24,
        PlayerOrDeviceBanned = 25,
        PlayerUnbanned = 26,
        /// <summary>
        /// General behaviours run from 0 to 27 without gaps, so a new general member takes 28.
        /// Explicit values keep each number fixed if declarations are reordered.
        /// </summary>
        ConnectionLost = 27,
        // CONTENT OFFSET 500
        
        RaidInvalidTargets = 500,
        RaidInternalError = 501,
        
        /// <summary>
        /// Content behaviours count up from 500, so BundleError is 502 and the next content member
        /// would take 503.
        /// </summary>
        BundleError = 502
    }
}
