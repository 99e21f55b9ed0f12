/*
 * Inbox message statuses; Read is zero, so a default reads Read.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Inbox
{
	public enum EInboxMessageStatus
	{
		Read,
		Unread,
		Claimed,
        Expired
	}
}
