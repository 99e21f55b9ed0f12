/*
 * One state of the battle energy display, holding a text Value and a countdown flag, updated from
 * energy counts and time, and for the timer through localization.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Core.PepePlatform.TopBar.BattleEnergies.States
{
	interface IBattleEnergyState
	{
		string Value { get; }
		bool IsCountingDown { get; }

		void UpdateValue(BattleEnergyItem energyItem, GlobalTimeFacade timeFacade, PlayerScheduledPeriodicReward periodicEnergy, int available, int total);
		void UpdateTimer(BattleEnergyItem energyItem, BaseLocalizationService localizationService);
	}
}
