/*
 * Runs an age-entry screen. On show it raises the canvas sorting order unless the UI is in the
 * CITY_BUILDER state, resolves AgeSelectionFacade and puts 25 in the input. Each edit strips '+'
 * and '-' and re-validates: the text is parsed into _currentAge (0 if it isn't a number),
 * IsValidAge is set for positive ages, and the tap tip and arrow animation show while the text
 * doesn't parse. Ending input pads single digits to two, and confirming hands _currentAge to the
 * facade, so OnShow must run before OnConfirmClick.
 */
using System.Text;
using Branevia.Messaging;
using Branevia.Pepe.Common.MVVM;
using Branevia.UI.Base;
using Frictionless;
using Branevia.Pepe.Core.PepePlatform.Facade;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.COPPA
{
    public class AgeSelectionViewModel : InvalidAgeViewModel
    {
        public PropertyBinding<bool> IsValidAge;
        public PropertyBinding<string> AgeInput;
        public PropertyBinding<bool> ShowTapTipBinding;
        
        [SerializeField] private Animator _arrowAnimator;

        /// <summary>
        /// Last parsed age, or 0 when the text was not a whole number; this is what OnConfirmClick
        /// sends.
        /// </summary>
        private int _currentAge;

        private const string _showBoolean = "Show";
        
        private AgeSelectionFacade _ageSelectionFacade;
        private const int _defaultAge = 25;
        
        public int OrderInLayerOnLoadingScreen = 101;

        public override void OnShow()
        {
            base.OnShow();

            // Outside CITY_BUILDER the canvas sorting order is forced to
            // OrderInLayerOnLoadingScreen, 101 unless set in the inspector.
            if (!UIManager.Instance.CurrentStates.Contains("CITY_BUILDER"))
            {
                Canvas canvas = GetComponent<Canvas>();
                canvas.sortingOrder = OrderInLayerOnLoadingScreen;
            }
            
            _ageSelectionFacade = ServiceFactory.Instance.Resolve<AgeSelectionFacade>();

            string defaultAge = _defaultAge.ToString();
            AgeInput.Value = defaultAge;
            ValidateAge(defaultAge);
        }

        public override void OnHide()
        {
            base.OnHide();
            MessageRouter.RaiseMessage(new AgeSelectionHiddenMessage());
        }

        public void OnAgeInputChanged(string input)
        {
            StringBuilder inputText = new StringBuilder(input);
            for (int i = 0; i < inputText.Length; i++)
            {
                if (inputText[i] == '+' || inputText[i] == '-')
                {
                    // The i-- steps back so the character shifted into slot i is checked too;
                    // "+-3" loses both signs and leaves "3".
                    inputText.Remove(i--, 1);
                }
            }
            
            string newInput = inputText.ToString();
            if (!string.Equals(input, newInput))
            {
                AgeInput.Value = newInput;
            }
            
            ValidateAge(input);
        }

        public void OnAgeEndInput(string input)
        {
            ValidateAge(input);

            if (int.TryParse(input, out _))
            {
                // Only one-character numbers are padded, so "7" becomes "07"; empty or non-numeric
                // text is left as it is.
                if (input.Length < 2)
                {
                    AgeInput.Value = AgeInput.Value.PadLeft(2, '0');
                }
            }
        }
        
        public void OnConfirmClick()
        {
            _ageSelectionFacade.HandleSelectedAge(_currentAge);
        }

        public void OnTermsOfServicePressed()
        {
            _ageSelectionFacade.ShowTermsOfService();
        }

        private void ValidateAge(string input)
        {
            // Zero and negative numbers parse but leave IsValidAge false, as with "0" or "-3".
            _currentAge = int.TryParse(input, out int parsedAge) ? parsedAge : 0;
            IsValidAge.Value = _currentAge > 0;

            UpdateTips(input);
        }

        private void UpdateTips(string input)
        {
            // The tip shows whenever the text isn't an integer, including the empty string.
            bool show = !int.TryParse(input, out _);
            _arrowAnimator.SetBool(_showBoolean, show);

            ShowTapTipBinding.Value = show;
        }
    }
}
