/*
 * Static passthrough to the social profile of AccountSystem.Instance. ReportAchievement drops null
 * or empty IDs instead of forwarding them.
 */
using Branevia.Pepe.Core.PepePlatform.Services.Account;

namespace Branevia.Pepe.Core.PepePlatform.Facade {
	public static class AchievementFacade {
		public static void ReportAchievement(string achievementId) {
			if(string.IsNullOrEmpty(achievementId)) {
				return;
			}
			AccountSystem.Instance.SocialProfile.ReportAchievement(achievementId);
		}

		public static void ShowAchievementUI() {
			AccountSystem.Instance.SocialProfile.ShowAchievementUI();
		}
	}
}
