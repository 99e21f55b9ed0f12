/*
 * Popup showing one alliance member. Name, level, trophies and role come from the AlliancePlayer
 * passed to SetData, while the alliance name and flag come from the facade's AllianceData. From
 * here the viewer can open the kick-out confirmation or the player's profile.
 */
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Alliance.Enumeration;
using Branevia.Pepe.Core.PepePlatform.Services.Alliance.Model;
using Frictionless;

namespace Branevia.Pepe.Business.UI.Alliance.Joined
{
    public class AlliancePlayerInfoViewModel : ViewModel
    {
        public new PropertyBinding<string> Name;
        public new PropertyBinding<string> AllianceName;
        public new PropertyBinding<int> Level;
        public new PropertyBinding<int> Trophies;
        public new PropertyBinding<ERoleInAlliance> Role;
        public new PropertyBinding<AllianceFlagSourceAndPaletteAssetIds> FlagSourceAndPaletteIds;

        private AlliancePlayer _alliancePlayer;

        public override void SetData(object data)
        {
            _alliancePlayer = data as AlliancePlayer;
        }

        public override void OnShow()
        {
            base.OnShow();
            if (_alliancePlayer == null)
            {
                // Without a player, the bindings keep whatever they showed last.
                return;
            }
            
            AllianceFacade allianceFacade = ServiceFactory.Instance.Resolve<AllianceFacade>();

            Name.Value = _alliancePlayer.Name;
            AllianceName.Value = allianceFacade.AllianceData.Name;
            Level.Value = _alliancePlayer.Level;
            Trophies.Value = _alliancePlayer.Trophies;
            Role.Value = _alliancePlayer.Role;
            // The flag is passed as its source and palette asset ids together in one binding
            // value.
            FlagSourceAndPaletteIds.Value = new AllianceFlagSourceAndPaletteAssetIds(
                allianceFacade.AllianceData.FlagSourceId,
                allianceFacade.AllianceData.FlagPaletteId);
        }

        public void KickOut()
        {
            // Hands the whole AlliancePlayer on as state data, which is the type
            // AllianceKickOutViewModel.SetData reads.
            Branevia.UI.Base.UIManager.Instance.ChangeState("ALLIANCE_KICKOUT", false, _alliancePlayer);
        }

        public void OnPlayerNamePressed()
        {
            // Only the player's id goes to the profile state.
            Branevia.UI.Base.UIManager.Instance.ChangeState("PLAYER_PROFILE", _alliancePlayer.Id);
        }
    }
}
