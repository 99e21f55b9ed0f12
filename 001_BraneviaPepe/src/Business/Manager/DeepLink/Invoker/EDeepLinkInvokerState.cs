/*
 * How ready the invoker is: Initializing at 0, then Ready or Blocked.
 */
namespace Branevia.Pepe.Business.Manager.DeepLink.Invoker
{
    public enum EDeepLinkInvokerState
    {
        Initializing,
        Ready,
        Blocked
    }
}
