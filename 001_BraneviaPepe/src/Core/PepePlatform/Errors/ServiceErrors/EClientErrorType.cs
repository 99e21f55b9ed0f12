/*
 * Client-side error causes, from saving and account deletion to login, social provider, tutorial
 * and alliance search problems. Values are explicit and run from 0 to 14 without gaps, so a new
 * cause takes 15.
 */
namespace Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors
{
    public enum EClientErrorType
    {
        SaveInternalError     = 0,
		DeleteAccountError    = 1,
        UnexpectedError       = 2,
        NoLoginFound          = 3,
        BusySocialProvider    = 4,
        SocialProviderAutoConnectFailed = 5,
        SocialProviderInitializeError = 6,
        InvalidSocialLoginEntry = 7,
        SocialLoginFailed = 8,
        LoginCancelled = 9,
        DisconnectedAccount = 10,
        DisconnectedFromSocial = 11,
        InvalidTutorialStep = 12,
        AllianceSearchQueryMinLength = 13,
        BundleListDescriptorDownloadFailed = 14
    }
}
