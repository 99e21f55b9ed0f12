namespace Branevia.Pepe.Core.PepePlatform.Services.Queue
{
	/// <summary>
	/// A lower number means a higher priority: Maximum is 0 and Minimum is 100. Values such as 3
	/// are unused.
	/// </summary>
	public enum EQueuePriority
	{
		Maximum = 0, // Blockers
        
        CrateAssignment = 1,
		PrioritizedChangeUiState = 2, // Action
        
        
		PostBattleInterstitial = 4,
		Interstitial = 5,
		RegionUnlock = 10,
		
		LevelUp = 20, // Confirmations
		ContextualTutorialStep = 30, // Tutorial
		LevelUpRequest = 40,



		ChangeUiState = 59, // Action
		ManualClaim = 60, // Actions

		LeaguePromotion = 70,
		QuestTooltip = 99, // Anything that must show over hud
		Minimum = 100, // Everything else
	}
}
