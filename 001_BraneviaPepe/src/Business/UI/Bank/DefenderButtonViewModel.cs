/*
 * Button view model for one defender slot. SetData accepts DefenderButtonViewModelData, lets the
 * base character-button setup decide whether to continue, and fills the bindings from the
 * character's raid attributes. RemoveDefender unsets a local defender through the bank facade, and
 * OnHold acts only while the SET_DEFENDERS state is active.
 */
using UnityEngine;
using Branevia.Pepe.Business.Gameplay.TownRaid;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.UI.Base;
using Frictionless;

namespace Branevia.Pepe.Business.UI.Bank
{
    public class DefenderButtonViewModel : CharacterButtonViewModel
    {
        private DefenderButtonViewModelData _viewModelData;

        // UI Calls
        public override void SetData(object data)
        {
            var viewModelData = data as DefenderButtonViewModelData;
            // A false result from the base setup keeps the previous data and stops here.
            if (!SetCharacterButtonData(viewModelData))
            {
                return;
            }
            _viewModelData = viewModelData;
            if (_viewModelData == null)
            {
                Debug.LogError("[DefenderButtonViewModel::SetData] data is not DefenderButtonViewModelData!");
                return;
            }
            InitializeBindingsWithCharRaidAttribs(_viewModelData.TownRaidCharacterAttribs);
        }
        
        public override void OnShow()
        {
            base.OnShow();
            // The slot counts as ready when no defender data is held, as after OnHide or a
            // removal.
            CharacterReady.Value = _viewModelData == null;
        }

        public override void OnHide()
        {
            _viewModelData = null;
            
            base.OnHide();
        }

        public void RemoveDefender()
        {            
            if (!HasCharacter || _viewModelData == null) { return; }
            
            // Only local raid attributes can be unset here; other kinds are left as they are.
            if (_viewModelData.TownRaidCharacterAttribs is LocalTownRaidCharAttribs)
            {
                ServiceFactory.Instance.Resolve<BankFacade>().UnsetDefender(_viewModelData.TownRaidCharacterAttribs as LocalTownRaidCharAttribs);
                _viewModelData = null;
            }
        }

        public void OnHold()
        {               
            if (!UIManager.Instance.CurrentStates.Contains("SET_DEFENDERS"))
            {
                Debug.LogError("Defender character info not implemented");                
                return;
            }

            DoOnHold();
        }
    }
}
