/*
 * Deep link constants: the app's URI scheme and that scheme followed by "://".
 */
namespace Branevia.Pepe.Business.Manager.DeepLink
{
    public class DeepLinkConstants
    {
        public const string BaseAppScheme     = "looneytunes";
        public const string BaseAppUri        = BaseAppScheme + "://";
    }
}
