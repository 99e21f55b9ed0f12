/*
 * A building view for a character. SetData takes a character game item id, looks up the character
 * and passes its HouseId to the building view as the building id. An empty or unknown id returns
 * silently and keeps the earlier data. Resetting data re-runs SetData, and a transition re-runs
 * OnShow so the display refreshes.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.RecipeChecker;
using Branevia.Pepe.Business.Gameplay.StoreLink;
using Branevia.Pepe.Business.UI.BuildingUpgrade;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Services.Inventory;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Character
{
    public class CharacterBuildingViewModel : BuildingViewModel
    {
        private CharacterFacade _characterFacade;

        public override void OnTransition()
        {
            base.OnTransition();
            OnShow();
        }

        public override void ResetData(object data)
        {
            base.ResetData(data);
            SetData(data);
        }

        public override void SetData(object data)
        {
            // Resolved on the first SetData and kept for later calls.
            if (_characterFacade == null)
            {
                _characterFacade = ServiceFactory.Instance.Resolve<CharacterFacade>();
            }
            
            var charId = data as string;
            if (string.IsNullOrEmpty(charId))
                return;

            var character = _characterFacade.GetCharacterByGameItemId(charId);
            if (character == null)
                return;
            
            // The base stores this house id and marks the data changed, which lets the next OnShow
            // refresh.
            base.SetData(character.HouseId);
        }
    }
}
