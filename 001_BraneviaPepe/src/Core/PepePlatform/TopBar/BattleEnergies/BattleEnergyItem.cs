/*
 * Holds one energy display whose value and countdown flag come from a swappable state. Updates go
 * to the current state, which replaces itself through ChangeState when energy runs out or becomes
 * available.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.TopBar.BattleEnergies.States;

namespace Branevia.Pepe.Core.PepePlatform.TopBar.BattleEnergies
{
    public class BattleEnergyItem
    {
        private IBattleEnergyState _state;

        internal string Value => _state.Value;
        internal bool IsCountingDown => _state.IsCountingDown;

        /// <summary>
        /// Starts in an empty amount state, so Value is null until the first UpdateValue.
        /// </summary>
        internal BattleEnergyItem()
        {
            _state = new AmountState();
        }

        internal void UpdateValue(Core.PepePlatform.Facade.GlobalTimeFacade timeFacade, PlayerScheduledPeriodicReward periodicEnergy, int available, int total)
        {
            _state.UpdateValue(this, timeFacade, periodicEnergy, available, total);
        }

        internal void UpdateTimer(BaseLocalizationService localizationService)
        {
            _state.UpdateTimer(this, localizationService);
        }
        
        internal void ChangeState(IBattleEnergyState newState)
        {
            _state = newState;
        }
    }
}
