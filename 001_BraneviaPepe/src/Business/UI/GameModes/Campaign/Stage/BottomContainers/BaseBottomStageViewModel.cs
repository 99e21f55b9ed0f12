/*
 * Base for the panel under a selected stage, handling the auto-win toggle that subclasses share. A
 * stage is eligible for auto-win only when its game item allows it and it already has 3 stars.
 * SetData seeds the remembered toggle state from that rule, and UpdateStageEnabled publishes it
 * alongside _autoWin. OnAutoWinToggleChanged either records a new toggle state or, for a stage
 * that is not eligible, shows a popup and turns the toggle back off.
 */
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;
using UnityEngine;
using UnityEngine.UI;
using Branevia.Pepe.Common.MVVM;
using System;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Business.Manager.NotificationBadge.Campaign;
using Branevia.Pepe.Common.Util;
using Branevia.Util;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.UI.Base;

namespace Branevia.Pepe.Business.UI.GameModes.Campaign.Stage.BottomContainers
{
    public abstract class BaseBottomStageViewModel : Pepe.Common.MVVM.ViewModel
    {
        public PropertyBinding<Boolean> HasAutoWin;
        public PropertyBinding<Boolean> CanAutoWin;
        /// <summary>
        /// Whether the currently shown stage can auto-win. It is set only by UpdateStageEnabled.
        /// </summary>
        private Boolean _autoWin;
        /// <summary>
        /// Last accepted toggle position. It starts as the stage's eligibility, so an eligible
        /// stage begins with the toggle on.
        /// </summary>
        private Boolean _lastAutoWinState;

        protected BaseBottomStageViewModel()
        {
        }

        public override void SetData(object data)
        {
            base.SetData(data);
            var stage = data as StageInfo;
            _lastAutoWinState = stage != null && stage.GameItem.IsAutoWinEnabled && stage.MaximumStarCount == 3;
        }

        internal virtual void UpdateStageDisabled()
        {
        }

        internal virtual void UpdateStageEnabled(StageInfo stage)
        {
            HasAutoWin.Value = stage.GameItem.IsAutoWinEnabled;
            CanAutoWin.Value = _lastAutoWinState;
            _autoWin = stage.GameItem.IsAutoWinEnabled && stage.MaximumStarCount == 3;
        }


        public void OnAutoWinToggleChanged(Toggle toggle)
        {
            // Acts only on a real change. The delayed reset below sets the toggle to off, which
            // matches the stored false state, so that reset is ignored.
            if (_lastAutoWinState != toggle.isOn)
            {
                if (_autoWin)
                {
                    CanAutoWin.Value = _lastAutoWinState = toggle.isOn;
                    return;
                }


                // On a stage that is not eligible, switching the toggle on opens the popup and
                // then forces the toggle off after 0.8 seconds. The stored state stays false.
                if (toggle.isOn)
                {
                    UIManager.Instance.ChangeState("AUTO_WIN_MESSAGE_POPUP");
                    EventProxy.InvokeLater(0.8f, () => { toggle.isOn = false; });
                }
            }
        }

        public void AutoWin(StageInfo stage)
        {
            // Repeats the eligibility check, so stages without 3 stars or without auto-win never
            // reach the facade.
            if (stage.GameItem.IsAutoWinEnabled && stage.MaximumStarCount == 3)
            {
                var battleModeFacade = ServiceFactory.Instance.Resolve<BattleModeFacade>();
                battleModeFacade.StageAutoWin(stage);
            }
        }

        internal abstract void SelectStage(StageInfo stage);
    }

}
