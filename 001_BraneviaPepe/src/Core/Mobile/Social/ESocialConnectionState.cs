/*
 * Social connection state valued 0 to 3; None, at zero, is the default.
 */
namespace Branevia.Pepe.Core.Mobile.Social
{
	public enum ESocialConnectionState
	{
		None = 0,
		Initialized = 1,
		Authenticated = 2,
		Error = 3
	}
}
