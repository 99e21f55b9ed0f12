/*
 * Keeps the daily and campaign battle-energy displays in step with server counts. Each update
 * finds the periodic reward that refills that energy and passes the counts to the matching
 * BattleEnergyItem. It then schedules or cancels a local notification timed for when the energy
 * reaches its cap. UpdateEnergyTimer advances both countdowns between updates.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.TopBar.BattleEnergies
{
    public class BattleEnergiesManager
    {
        private readonly GlobalTimeFacade _timeFacade;
        private readonly LocalizationService _localizationService;

        public BattleEnergyItem DailyEnergyItem { get; private set; }
        public BattleEnergyItem CampaignEnergyItem { get; private set; }

        /// <summary>
        /// The time and localization services are resolved once here rather than on each update.
        /// </summary>
        internal BattleEnergiesManager()
        {
            DailyEnergyItem = new BattleEnergyItem();
            CampaignEnergyItem = new BattleEnergyItem();

            _timeFacade = Frictionless.ServiceFactory.Instance.Resolve<GlobalTimeFacade>();
            _localizationService = Frictionless.ServiceFactory.Instance.Resolve<LocalizationService>();
        }

        internal void UpdateDailyEnergy(string tokenId, int available, int total)
        {
            var periodic = GetPeriodicByRewardId(tokenId);

            DailyEnergyItem.UpdateValue(_timeFacade, periodic, available, total);
            ScheduleEnergyLocalNotification(
                periodic, available, total, ELocalNotificationCategory.Energy);
        }

        internal void UpdateCampaignEnergy(string tokenId, int available, int total)
        {
            var periodic = GetPeriodicByRewardId(tokenId);

            CampaignEnergyItem.UpdateValue(_timeFacade, periodic, available, total);
            ScheduleEnergyLocalNotification(
                periodic, available, total, ELocalNotificationCategory.CampaignEnergy);
        }
        
        internal void UpdateEnergyTimer()
        {
            DailyEnergyItem.UpdateTimer(_localizationService);
            CampaignEnergyItem.UpdateTimer(_localizationService);
        }

        /// <summary>
        /// Returns the inventory periodic reward whose game item grants rewardId, or null when none
        /// matches; the as-cast also gives null for a match of another type.
        /// </summary>
        public static PlayerScheduledPeriodicReward GetPeriodicByRewardId(string rewardId)
        {
            var items = Frictionless.ServiceFactory.Instance.Resolve<InventoryFacade>()
                .GetItemsByType(EPlayerItemType.ScheduledPeriodicReward);

            return items.Find(p => p.GetGameItem<GIPeriodicReward>().RewardItemId == rewardId)
                as PlayerScheduledPeriodicReward;
        }
        
        private void ScheduleEnergyLocalNotification(
            PlayerScheduledPeriodicReward periodicReward, int energyAmount, int energyCap,
            ELocalNotificationCategory energyType)
        {
            if (energyType != ELocalNotificationCategory.CampaignEnergy && energyType != ELocalNotificationCategory.Energy)
                return;

            var mobileFacade = Frictionless.ServiceFactory.Instance.Resolve<MobileFacade>();

            // Full energy, or no periodic reward to time the refill, cancels any pending
            // notification instead.
            if (energyAmount < energyCap && periodicReward != null)
            {
                // Calculate energy differences using periodic reward info
                float neededEnergyUnits =
                    Mathf.Ceil((energyCap - energyAmount) / (float) periodicReward.GetGameItem<GIPeriodicReward>().RewardAmount);
                long energyTimeSeconds =
                    (long) (periodicReward.GetGameItem<GIPeriodicReward>().RewardPeriod * neededEnergyUnits) / 1000;

                mobileFacade.ScheduleNotification(energyType, (int) energyTimeSeconds);
            }
            else
            {
                mobileFacade.CancelNotification(energyType);
            }
        }
    }
}
