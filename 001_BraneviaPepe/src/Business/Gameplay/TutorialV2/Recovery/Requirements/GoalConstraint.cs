/*
 * Matches a daily goal or quest by title and tests either its claimed state or its current
 * progress against a threshold. IsSatisfied runs the base check, then searches the cached daily
 * goals and then the cached quests, then hands the match (or null) to MeetRequirement. SetData
 * copies the title, threshold, comparison and Claimed flag from a serialized string.
 */
using System;
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;
using Frictionless;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Recovery.Requirements
{
	[Serializable]
	public class GoalConstraint : BaseRequirementConstraint
	{
		public string                    GoalTitle;
		public EValidatorComparisonType    ComparisonType;
		public int                       Progress;
		public bool                      Claimed;

		private bool MeetRequirement(DailyGoalOrQuestInfo item)
		{
			// A title found in neither list counts as satisfied only when Claimed is required.
			if (item == null)
			{
				return Claimed;
			}

			// When Claimed is required, only the state matters and progress is ignored.
			if (Claimed)
			{
				return item.State == EGoalQuestState.Claimed;
			}

			// An item that is already claimed fails every progress comparison.
			if (item.State == EGoalQuestState.Claimed)
			{
				return false;
			}
			
			long progress = item.CurrentProgress;

			// Progress 3 with More passes at 4 but not at 3. Any comparison other than More or
			// Less means exact equality.
			switch (ComparisonType)
			{
				case EValidatorComparisonType.More:
					return progress > Progress;
				case EValidatorComparisonType.Less:
					return progress < Progress;
				default:
					return progress == Progress;
			}
		}

		public override void SetData(string data)
		{
			GoalConstraint requirement = Deserialize<GoalConstraint>(data);
			
			if(requirement == null)
			{
				return;
			}

			GoalTitle       = requirement.GoalTitle;
			Progress        = requirement.Progress;
			ComparisonType = requirement.ComparisonType;
			Claimed         = requirement.Claimed;
		}
		
		public override bool IsSatisfied()
		{
			if (!base.IsSatisfied())
			{
				return false;
			}

			var dailyGoalsAndQuestsFacade = ServiceFactory.Instance.Resolve<DailyGoalsAndQuestsFacade>();
			
			//Check daily goals first
			var goalQuestInfo = FindDailyGoalOrQuestByName(GoalTitle, dailyGoalsAndQuestsFacade.AllDailyGoalsCached);

			// Quests are searched only when no daily goal matches, so a daily goal wins when both
			// share a title.
			if (goalQuestInfo == null)
			{
				goalQuestInfo = FindDailyGoalOrQuestByName(GoalTitle, dailyGoalsAndQuestsFacade.QuestsCached);
			}

			return MeetRequirement(goalQuestInfo);
		}

		private static DailyGoalOrQuestInfo FindDailyGoalOrQuestByName(string  dailyGoalOrQuestName
																	 , System.Collections.Generic.List<DailyGoalOrQuestInfo> allDailyGoalsOrQuests)
		{
			foreach (DailyGoalOrQuestInfo dailyGoalOrQuest in allDailyGoalsOrQuests)
			{
				// Titles match case-insensitively, and the first match in list order is returned.
				if (string.Equals(dailyGoalOrQuest.ItemName, dailyGoalOrQuestName, StringComparison.OrdinalIgnoreCase))
				{
					return dailyGoalOrQuest;
				}
			}

			return null;
		}
	}
}
