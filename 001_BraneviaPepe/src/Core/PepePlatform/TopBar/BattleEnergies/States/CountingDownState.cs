/*
 * Shows the time left until the next energy refill and counts it down locally on each tick. A
 * server update with energy available, or the timer reaching zero, switches the item back to an
 * amount state.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.TopBar.BattleEnergies.States
{
    public class CountingDownState : IBattleEnergyState
    {
        private float _currentTime;
        private string _currentTimeString;

        public string Value => _currentTimeString;
        public bool IsCountingDown => true;

        internal CountingDownState(GlobalTimeFacade timeFacade, PlayerScheduledPeriodicReward periodicEnergy)
        {
            UpdateCurrentTime(timeFacade, periodicEnergy);
        }

        public void UpdateValue(BattleEnergyItem energyItem, GlobalTimeFacade timeFacade, PlayerScheduledPeriodicReward periodicEnergy, int available, int total)
        {
            if (available > 0)
            {
                energyItem.ChangeState(new AmountState(available, total));
            }
            else
            {
                UpdateCurrentTime(timeFacade, periodicEnergy);
            }
        }

        public void UpdateTimer(BattleEnergyItem energyItem, BaseLocalizationService localizationService)
        {
            // The time is clamped at zero and truncated for display, so 59.7 seconds shows as 59.
            _currentTime = Mathf.Max(_currentTime - Time.deltaTime, 0);

            _currentTimeString = TimeFormat.FormatTime((int) _currentTime, localizationService);

            // The replacement amount state is empty, so Value is null until the next server
            // update.
            if (_currentTime <= 0)
            {
                energyItem.ChangeState(new AmountState());
            }
        }

        private void UpdateCurrentTime(GlobalTimeFacade timeFacade, PlayerScheduledPeriodicReward periodicEnergy)
        {
            // With no periodic reward the time keeps its last value, zero on a fresh state, so the
            // next tick switches straight back.
            if (periodicEnergy != null)
            {
                long endTime = periodicEnergy.LastUpdate + periodicEnergy.GetGameItem<GIPeriodicReward>().RewardPeriod;
                _currentTime = timeFacade.GetDifferenceInSeconds(endTime);
            }
        }
    }
}
