/*
 * Player's membership state in an alliance, where UnknowState is 0 and the default.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Alliance.Enumeration
{
	public enum EStateInAlliance
	{
		UnknowState = 0,
		New = 1,
		Joined = 2,
		Kicked = 3,
		Left = 4
	}
}
