/*
 * Holds string constants naming two viral network types and the local notification type.
 */
namespace Cymetec
{
    public class CymetecPlatformConstants {
        // ------------------------------------------------ //
        // Network Type Constants
        // ------------------------------------------------ //
        public const string kFacebookViralType = "Facebook";
        public const string kSmsViralType = "SMS";
        public const string NotificationTypeLocal = "local";
    }
}
