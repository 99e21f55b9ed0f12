/*
 * Backs the alliance settings popup, where two sliders set the alliance's minimum player level and
 * minimum trophy count. OnShow gives each slider its range and the alliance's stored value, and
 * subscribes a handler to it. Each handler copies the slider's whole-number value into the shown
 * label and straight into the facade's AllianceData. ConfirmSettings sends both slider values
 * through UpdateSettings and closes layer 1, and OnHide detaches the handlers that OnShow
 * attached.
 */
using Branevia.Pepe.Business.UI.CustomBindings;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Alliance
{
    public class AllianceSettingsPopupViewModel : ViewModel
    {
        /// <summary>
        /// Trophy slider bounds are set per instance in the Unity inspector; the lower bound
        /// defaults to 0 and the upper to 5000.
        /// </summary>
        [SerializeField]
        private int _minTrophiesAllowed;
        [SerializeField]
        private int _maxTrophiesAllowed = 5000;

        public PropertyBinding<int> AllianceMinLevel;
        public PropertyBinding<int> AllianceMinTrophyCount;
        public new PropertyBinding<SliderMinMaxValue> SliderMinMaxLevel;
        public new PropertyBinding<SliderMinMaxValue> SliderMinMaxTrophies;

        public override void OnShow()
        {
            base.OnShow();
            InventoryFacade inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
            AllianceFacade allianceFacade = ServiceFactory.Instance.Resolve<AllianceFacade>();
            // Levels start at 1, and the top of the range is the player's experience cap, so a max
            // level of 50 gives a level slider from 1 to 50.
            const int minLevel = 1;
            int maxLevel = inventoryFacade.PlayerExperience.MaxLevel;
            
            // Level
            AllianceMinLevel.Value = minLevel;
            // The handler is attached before the value is assigned, so any change event raised by
            // that assignment already updates the label and AllianceData.
            SliderMinMaxLevel.OnPropertyChanged += SliderMinMaxLevelOnPropertyChanged;
            SliderMinMaxLevel.Value = new SliderMinMaxValue(minLevel, maxLevel,
                allianceFacade.AllianceData.MinLevel);
            
            // Trophies
            AllianceMinTrophyCount.Value = _minTrophiesAllowed;
            SliderMinMaxTrophies.OnPropertyChanged += SliderMinMaxTrophiesOnPropertyChanged;
            SliderMinMaxTrophies.Value = new SliderMinMaxValue(_minTrophiesAllowed, _maxTrophiesAllowed,
                allianceFacade.AllianceData.MinTrophyCount);
        }

        public override void OnHide()
        {
            base.OnHide();
            // Detaching here matches the attach in OnShow; without it, each new show would add
            // another copy of each handler.
            SliderMinMaxLevel.OnPropertyChanged -= SliderMinMaxLevelOnPropertyChanged;
            SliderMinMaxTrophies.OnPropertyChanged -= SliderMinMaxTrophiesOnPropertyChanged;
        }

        private void SliderMinMaxLevelOnPropertyChanged(object sliderMinMaxValuechanged)
        {
            // The cast truncates, so a slider value of 12.8 becomes level 12.
            int sliderValue = (int) SliderMinMaxLevel.Value.SliderValue;
            AllianceMinLevel.Value = sliderValue;
            AllianceFacade allianceFacade = ServiceFactory.Instance.Resolve<AllianceFacade>();
            allianceFacade.AllianceData.MinLevel = sliderValue;
        }

        private void SliderMinMaxTrophiesOnPropertyChanged(object obj)
        {
            int sliderValue = (int) SliderMinMaxTrophies.Value.SliderValue;
            AllianceMinTrophyCount.Value = sliderValue;
            AllianceFacade allianceFacade = ServiceFactory.Instance.Resolve<AllianceFacade>();
            allianceFacade.AllianceData.MinTrophyCount = sliderValue;
        }

        public void ConfirmSettings()
        {
            AllianceFacade allianceFacade = ServiceFactory.Instance.Resolve<AllianceFacade>();
            // The values are read from the sliders rather than from AllianceData, though the
            // handlers keep the two in step.
            allianceFacade.UpdateSettings((int) SliderMinMaxLevel.Value.SliderValue,
                (int) SliderMinMaxTrophies.Value.SliderValue);
            
            Branevia.UI.Base.UIManager.Instance.DisableLayer(1);
        }
    }
}
