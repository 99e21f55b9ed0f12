/*
 * Drives the battle log screen. On show it asks BattleLogFacade for the defense log, and its
 * callback writes the list and an empty-list flag into the bindings. While shown it listens for
 * BattleLogClaimedMessage and requests the whole log again on each one. OnHide removes that
 * listener to pair with OnShow.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.UI.BattleLog.Model;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform;
using Frictionless;

namespace Branevia.Pepe.Business.UI.BattleLog
{
    public class BattleLogViewModel : ViewModel
    {
        public PropertyBinding<List<DefenseLogItemModel>> DefenseLogList;
        public PropertyBinding<bool> NoRewardMessage;

        public BattleLogViewModel() { }

        public override void OnShow()
        {
            base.OnShow();
            
            ListBattleLogs();
            
            MessageRouter.AddListener<BattleLogClaimedMessage>(OnDefenderRewardClaimed);
        }

        public override void OnHide()
        {
            MessageRouter.RemoveListener<BattleLogClaimedMessage>(OnDefenderRewardClaimed);
            base.OnHide();
        }

        private void ListBattleLogs()
        {
            ServiceFactory.Instance.Resolve<BattleLogFacade>().RequestDefenseLog(DefenseLogCallback);
        }

        private void DefenseLogCallback(List<DefenseLogItemModel> defenseLog)
        {
            DefenseLogList.Value = defenseLog;
            
            // The no-reward message shows only when the returned log has zero entries.
            NoRewardMessage.Value = defenseLog.Count == 0;
        }
        
        private void OnDefenderRewardClaimed(BattleLogClaimedMessage obj)
        {
            ListBattleLogs();
        }
    }
}
