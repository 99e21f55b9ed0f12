/*
 * Goal kinds with implicit values 0 to 2; Unknown, at zero, is the default.
 */
namespace Branevia.Pepe.Core.PepePlatform
{
	public enum EGoalType
	{
		Unknown,
		DailyGoal,
		Achievement
	}
}
