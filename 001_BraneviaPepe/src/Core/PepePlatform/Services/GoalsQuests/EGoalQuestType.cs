/*
 * Goal and quest kinds; Unknown is zero and the default value.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests
{
	public enum EGoalQuestType
	{
		Unknown,
		DailyGoal,
		Quest,
		EventQuestItem,
		EventQuestBonus,
	}
}
