/*
 * Event leaderboard states. Values are implicit, so Preview is 0 and Created is 6.
 */
namespace Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard
{
	public enum EEventLeaderboardState
	{
		Preview,
		Started,
		Claim,
		DidNotParticipate,
		Claimed,
		Ended,
		Created
	}
}
