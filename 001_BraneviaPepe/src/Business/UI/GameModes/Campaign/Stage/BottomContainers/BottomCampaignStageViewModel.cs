/*
 * Bottom panel for regular campaign stages. Besides the shared auto-win toggle, it shows the
 * battle's energy cost, whether that cost uses campaign energy, the stage's notification badge,
 * and a paid refresh once the stage has no completions left in its current period. SelectStage
 * uses the same remaining-completions count to choose between buying a refresh and starting the
 * stage.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Business.Manager.NotificationBadge.Campaign;
using Branevia.Pepe.Business.UI.GameModes.Campaign.Stage.BottomContainers;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.GameModes.Campaign.Stage.BottomContainers
{
    public class BottomCampaignStageViewModel : BaseBottomStageViewModel
    {
        public PropertyBinding<String> InvasionEnergyCost;
        public PropertyBinding<Boolean> UsesCampaignEnergy;
        public PropertyBinding<Boolean> NeedToRefresh;
        public PropertyBinding<Boolean> RefreshButtonInteractable;
        public PropertyBinding<String> RefreshCost;
        public PropertyBinding<IEnumerable<string>> NotificationBadge;


        public BottomCampaignStageViewModel()
        {
        }

        internal override void UpdateStageDisabled()
        {
            // A disabled stage hides the refresh button and clears the badge.
            NeedToRefresh.Value = false;
            RefreshButtonInteractable.Value = false;
            NotificationBadge.Value = null;
        }

        internal override void UpdateStageEnabled(StageInfo stage)
        {
            base.UpdateStageEnabled(stage);

            // Refresh is offered only when exactly zero completions remain in the period.
            NeedToRefresh.Value = stage.RemainingCompletionsInPeriod == 0;

            InvasionEnergyCost.Value = stage.GameItem.BattleCost.ToString();

            // True when the act charges for battles with the same item that the inventory token
            // lists as campaign energy.
            UsesCampaignEnergy.Value = stage.Act.GameItem.StageBattleCostItemId == ServiceFactory.Instance.Resolve<InventoryFacade>().Token.CampaignEnergyId;

            RefreshButtonInteractable.Value = NeedToRefresh.Value;
            if(NeedToRefresh.Value)
            {
                // The cost text is updated only when a refresh is needed, so otherwise it keeps
                // its earlier value.
                RefreshCost.Value = Convert.ToString(stage.GameItem.RefreshCost);
            }

            var notificationBadgeValue = NotificationBadgeManager.Instance.GetNotificationValue<StageNotificationBadgeNode>(stage.StageId);

            NotificationBadge.Value = InGameNotificationUtils.FormatSingle(notificationBadgeValue);
        }


        internal override void SelectStage(StageInfo stage)
        {
            BattleModeFacade facade = ServiceFactory.Instance.Resolve<BattleModeFacade>();

            // With zero or fewer completions left, a tap buys a refresh instead of starting the
            // stage.
            if(stage.RemainingCompletionsInPeriod <= 0) // Refresh
            {
                bool success = facade.RefreshStage(stage);
                if(success)
                {
                    // After a successful refresh, the button is disabled so it cannot be bought
                    // twice. If the refresh fails, the button stays active.
                    RefreshButtonInteractable.Value = false;
                }
            }
            else
            {
                facade.SelectCampaignStage(stage);
            }
        }
    }

}
