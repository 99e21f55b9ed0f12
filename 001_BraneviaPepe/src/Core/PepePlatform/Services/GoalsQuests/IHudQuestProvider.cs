using System.Collections.Generic;

namespace Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests
{
	public interface IHudQuestProvider
	{
		/// <summary>
		/// The quest currently shown on the main hud; UpdateNextMainHudQuest replaces it.
		/// </summary>
		DailyGoalOrQuestInfo MainHudQuest { get; }
		/// <summary>
		/// Pops the next available quest to show on the main hud
		/// </summary>
		void UpdateNextMainHudQuest(List<DailyGoalOrQuestInfo> currentList);
	}
}
