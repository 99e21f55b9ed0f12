/*
 * Bottom panel for challenge stages. It adds an attack-availability flag and the stage badge on
 * top of the shared auto-win state. Attack availability comes from the chapter's remaining
 * completion count, so it is the same for every stage in that chapter. SelectStage passes the
 * stage straight to the facade, without a refresh path.
 */
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Business.Manager.NotificationBadge.Campaign;
using Branevia.Pepe.Business.UI.GameModes.Campaign.Stage.BottomContainers;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;
using System;
using System.Collections.Generic;

namespace Branevia.Pepe.Business.UI.GameModes.Campaign.Stage.BottomContainers
{
    public class BottomChallengeStageViewModel : BaseBottomStageViewModel
    {
        public PropertyBinding<IEnumerable<string>> NotificationBadge;
        public PropertyBinding<Boolean> AttackAvailableBinding;

        public BottomChallengeStageViewModel()
        {
        }
        internal override void UpdateStageEnabled(StageInfo stage)
        {
            base.UpdateStageEnabled(stage);

			Int32 remainingCompletions = stage.Act.Chapter.ChallengeRemainingCompletions;
			// Attacks are available only while the chapter has at least one completion left.
			AttackAvailableBinding.Value = remainingCompletions > 0;
			var notificationBadgeValue = NotificationBadgeManager.Instance.GetNotificationValue<StageNotificationBadgeNode>(stage.StageId);

            NotificationBadge.Value = InGameNotificationUtils.FormatSingle(notificationBadgeValue);
        }

        internal override void SelectStage(StageInfo stage)
        {
            BattleModeFacade facade = ServiceFactory.Instance.Resolve<BattleModeFacade>();
            // Selects the stage regardless of AttackAvailableBinding.
            facade.SelectStage(stage);
        }
    }

}
