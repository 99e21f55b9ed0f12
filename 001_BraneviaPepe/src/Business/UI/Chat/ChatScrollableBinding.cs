/*
 * Binds ChatMessageData items to pooled ChatMessageViewModel rows in a scroll list.
 */
using Branevia.Pepe.Common.MVVM.Bindings.PooledScroll;
using Branevia.Pepe.Core.PepePlatform.Model;

namespace Branevia.Pepe.Business.UI.Chat
{
	public class ChatScrollableBinding : PooledScrollableBinding<ChatMessageViewModel, ChatMessageData>
	{

	}
}
