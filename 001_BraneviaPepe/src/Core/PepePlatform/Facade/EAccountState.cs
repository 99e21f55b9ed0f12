/*
 * Account states 0 to 5; Disconnected, at zero, is the default.
 */
namespace Branevia.Pepe.Core.PepePlatform.Facade
{
	public enum EAccountState
	{
		Disconnected = 0,
		Connecting = 1,
		Connected = 2,
		Binding = 3,
		Unbinding = 4,
		Conflicted = 5
	}
}
