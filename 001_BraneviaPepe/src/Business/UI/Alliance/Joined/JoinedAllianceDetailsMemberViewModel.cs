/*
 * Shows one alliance member row. SetData stores the member, or null for any other data type.
 * OnShow resolves the alliance facade once and copies name, level, trophies, role and an optional
 * title into the bindings. Pressing the row opens a member-info state when the local player leads
 * the alliance and the row is someone else, and the member's profile otherwise.
 */
using System;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps.Alliance;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Common;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;
using Branevia.Pepe.Core.PepePlatform.Facade.PlayerProfile;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Services.Alliance.Enumeration;
using Branevia.Pepe.Core.PepePlatform.Services.Alliance.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.LiveOps;
using Branevia.UI.Base;
using Branevia.Util;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Alliance.Joined
{
    public class JoinedAllianceDetailsMemberViewModel : ViewModel
    {
        public PropertyBinding<string> Name;
        public PropertyBinding<int> Level;
        public PropertyBinding<int> Trophies;
        public PropertyBinding<ERoleInAlliance> Role;

        public PropertyBinding<string> Title;
        public PropertyBinding<bool> HasTitle;

        private AllianceFacade _allianceFacade;
        private AlliancePlayer _alliancePlayerData;

        public override void SetData(object data)
        {
            _alliancePlayerData = data as AlliancePlayer;
        }

        public override void OnShow()
        {
            // Resolved on the first show only; OnPlayerMemberPressed uses it, so a show must come
            // before a press.
            if (_allianceFacade == null)
            {
                _allianceFacade = ServiceFactory.Instance.Resolve<AllianceFacade>();
            }

            base.OnShow();

            if (_alliancePlayerData != null)
            {
                Name.Value = _alliancePlayerData.Name;
                Level.Value = _alliancePlayerData.Level;
                Trophies.Value = _alliancePlayerData.Trophies;
                Role.Value = _alliancePlayerData.Role;

                // The title is looked up only for a non-empty TitleId; with none, Title keeps its
                // earlier value.
                HasTitle.Value = !string.IsNullOrEmpty(_alliancePlayerData.TitleId);
                if (HasTitle.Value)
                {
                    Title.Value = ServiceFactory.Instance
                        .Resolve<PlayerProfileFacade>()
                        .GetTitleById(_alliancePlayerData.TitleId);
                }
            }
        }

        public void OnPlayerMemberPressed()
        {
            // Finds the local account in the facade's alliance roster by matching Id against the
            // account owner.
            AlliancePlayer currentPlayer = _allianceFacade.PlayerItemAlliance.Players.Find(findPlayer => findPlayer.Id == AccountSystem.Instance.Owner);
            // A leader pressing their own row falls through to their profile, as does every
            // non-leader.
            if (currentPlayer.Role.Equals(ERoleInAlliance.Leader)
                && currentPlayer.Id != _alliancePlayerData.Id)
            {
                UIManager.Instance.ChangeState("ALLIANCE_PLAYER_INFO", false, _alliancePlayerData);
            }
            else
            {
                UIManager.Instance.ChangeState("PLAYER_PROFILE", _alliancePlayerData.Id);
            }
        }

    }

}
