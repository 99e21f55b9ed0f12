/*
 * Shows energy as an "available/total" string and hands over to a countdown once no energy is
 * left.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Core.PepePlatform.TopBar.BattleEnergies.States
{
    public class AmountState : IBattleEnergyState
    {
        private string _currentAmount;

        public string Value => _currentAmount;
        public bool IsCountingDown => false;

        /// <summary>
        /// Leaves Value null until the next UpdateValue; this is the state a finished countdown
        /// switches to.
        /// </summary>
        internal AmountState()
        {}

        internal AmountState(int available, int total)
        {
            UpdateCurrentAmount(available, total);
        }

        public void UpdateValue(BattleEnergyItem energyItem, GlobalTimeFacade timeFacade, PlayerScheduledPeriodicReward periodicEnergy, int available, int total)
        {
            UpdateCurrentAmount(available, total);

            // The string is still refreshed first, but from here on the item's Value comes from
            // the new countdown state.
            if (available <= 0)
            {
                energyItem.ChangeState(new CountingDownState(timeFacade, periodicEnergy));
            }
        }

        /// <summary>
        /// Amounts change only on server updates, so there is nothing to tick.
        /// </summary>
        public void UpdateTimer(BattleEnergyItem energyItem, BaseLocalizationService localizationService)
        {}

        private void UpdateCurrentAmount(int available, int total)
        {
            _currentAmount = $"{StringUtils.ToUnitPresentation(available, 4, 9999)}/{StringUtils.ToUnitPresentation(total, 4, 9999)}";
        }
    }
}
