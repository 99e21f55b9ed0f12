/*
 * Declares a parameterless provider that returns the daily goal or quest info for the main HUD.
 */
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;

namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade
{
    public delegate DailyGoalOrQuestInfo MainHudQuestOrGoalProviderDelegate();
}
