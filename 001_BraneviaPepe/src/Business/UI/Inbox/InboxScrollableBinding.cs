/*
 * Pooled scroll binding that pairs InboxItem data with InboxMessageHeaderViewModel rows and adds
 * nothing to its base.
 */
using Branevia.Pepe.Common.MVVM.Bindings.PooledScroll;
using Branevia.Pepe.Core.PepePlatform.Services.Inbox;

namespace Branevia.Pepe.Business.UI.Inbox
{
    public class InboxScrollableBinding : PooledScrollableBinding<InboxMessageHeaderViewModel, InboxItem>
    {
    }
}
