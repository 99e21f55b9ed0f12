/*
 * Confirmation popup for removing a member from the alliance. SetData stores the player, and
 * OnShow shows the player's name and level and keeps the id. Yes shows the loading blocker and
 * asks AllianceFacade to kick that id, and No returns to the ALLIANCE_PLAYER_INFO state. On
 * success the alliance is refreshed, and both the popup layer and the blocker layer close.
 */
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Alliance.Model;
using Branevia.UI.Base;
using Frictionless;

namespace Branevia.Pepe.Business.UI.Alliance.Joined
{
    public class AllianceKickOutViewModel : ViewModel
    {
        public new PropertyBinding<string> Name;
        public new PropertyBinding<int> Level;
        private string _playerId;
        private AllianceFacade _allianceFacade;
        private AlliancePlayer _alliancePlayer;
        
        public override void SetData(object data)
        {
            // `as` yields null for any other type, and OnShow then leaves the bindings and the
            // stored id unchanged.
            _alliancePlayer = data as AlliancePlayer;
        }

        public override void OnShow()
        {
            // The facade is resolved once and cached for later shows and for the kick call.
            if (_allianceFacade == null)
            {
                _allianceFacade = ServiceFactory.Instance.Resolve<AllianceFacade>();
            }
            
            base.OnShow();
            if (_alliancePlayer != null)
            {
                Name.Value = _alliancePlayer.Name;
                Level.Value = _alliancePlayer.Level;
                _playerId = _alliancePlayer.Id;
            }
        }

        public void KickOutNo()
        {
            UIManager.Instance.ChangeState("ALLIANCE_PLAYER_INFO");
        }

        public void KickOutYes()
        {
            UIManager.Instance.ChangeState("BLOCKER_LOADING");
            _allianceFacade.KickAllianceMember(_playerId, OnKickAllianceMemberSuccess);
        }

        private void OnKickAllianceMemberSuccess()
        {
            // The alliance is refreshed first so the member list drops the removed player, then
            // the kick-out popup and the loading blocker are closed.
            _allianceFacade.ForceRefreshAlliance();
            UIManager.Instance.DisableLayer(UILayerConstants.ALLIANCE_KICKOUT_LAYER);
            UIManager.Instance.DisableLayer(UILayerConstants.BLOCKER_LOADING_LAYER);
        }
    }
}
