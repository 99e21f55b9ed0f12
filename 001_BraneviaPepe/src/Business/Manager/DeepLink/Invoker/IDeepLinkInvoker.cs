/*
 * Executes a deep link command, optionally with ignoreTutorialCheck set, and exposes a settable
 * EDeepLinkInvokerState and a Reset call.
 */
using Branevia.Pepe.Business.Manager.DeepLink.Commands;
using UnityEngine;

namespace Branevia.Pepe.Business.Manager.DeepLink.Invoker
{   
    public interface IDeepLinkInvoker
    {
        EDeepLinkInvokerState State { get; set; }
        void ExecuteDeepLinkCommand(IDeepLinkCommand command, bool ignoreTutorialCheck);
        void Reset();
    }
}
