/*
 * Mission errors with implicit values 0 to 5; Unauthorized, at zero, is the default.
 */
namespace Branevia.Pepe.Core.PepePlatform.Mission.Errors
{
	public enum EMissionErrors
	{
		Unauthorized,
		NotFound,
		BusyCharacter,
		InvalidAction,
		InvalidPlayerAction,
		InvalidCharacter
	}
}
