/*
 * Shows one upgrade level row, deriving its state and localized bonus text from a
 * BuildingUpgradeItemInfo passed to SetData. The row number, Index + 1, is compared with the
 * building's current level. The first SetData after enabling sets settled states, and later calls
 * while enabled use the transition states: _canAnimate is set at the end of SetData and cleared in
 * OnDisable. The two public Disable methods end a transition by setting the settled state.
 */
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.BuildingUpgrade
{
    public class BuildingUpgradeItemViewModel : ViewModel
    {
        public PropertyBinding<string> BonusThePlayerGetsByUpgrading;
        public PropertyBinding<string> Level;
        public PropertyBinding<int> CurrentUpgradeState;

        private BuildingUpgradeItemInfo _data;
        private bool _canAnimate;

        [SerializeField]
        private string _unformattedUpgradeDescriptionKey = "ui_{0}_upgrade_level{1}_bonus";
        
        public BuildingUpgradeItemViewModel() { }

        public override void SetData(object data)
        {
            var info = data as BuildingUpgradeItemInfo;
            if (info == null)
            {
                return;
            }
            
            _data = info;
            // For example, with current level 3, rows 1 and 2 are Completed and row 3 is Completed
            // or TransitionToCompleted. Row 4 is Highlighted or TransitionToHighlighted, and rows
            // 5 and up are Available.
            var number = _data.Index + 1;
            Level.Value = number.ToString();
            if (number < _data.CurrentLevel)
            {
                CurrentUpgradeState.Value = (int) EUpgradeStates.Completed;
            }

            if (number == _data.CurrentLevel)
            {
                CurrentUpgradeState.Value = _canAnimate ? (int) EUpgradeStates.TransitionToCompleted : (int) EUpgradeStates.Completed;
            }

            if (number == _data.CurrentLevel + 1)
            {
                CurrentUpgradeState.Value = _canAnimate ? (int) EUpgradeStates.TransitionToHighlighted : (int) EUpgradeStates.Highlighted;
            }

            if (number > _data.CurrentLevel + 1)
            {
                CurrentUpgradeState.Value = (int) EUpgradeStates.Available;
            }
            
            var localization = ServiceFactory.Instance.Resolve<LocalizationService>();
            var descriptionKey = string.Format(_unformattedUpgradeDescriptionKey, _data.BuildingData.GameItem.Name, _data.Index + 1);
            BonusThePlayerGetsByUpgrading.Value = localization.Localize(descriptionKey);

            _canAnimate = true;
        }

        private void OnDisable()
        {
            _canAnimate = false;
        }

        public void DisableAvailableToHighlight()
        {
            CurrentUpgradeState.Value = (int) EUpgradeStates.Highlighted;
        }

        public void DisableHighlightToCompleted()
        {
            CurrentUpgradeState.Value = (int) EUpgradeStates.Completed;
        }

        /// <summary>
        /// Cast to int for the CurrentUpgradeState binding, so reordering members changes the
        /// values that views receive.
        /// </summary>
        private enum EUpgradeStates
        {
            Completed,
            TransitionToCompleted,
            Highlighted,
            TransitionToHighlighted,
            Available
        }
    }
}
