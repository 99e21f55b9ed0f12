/*
 * Confirmation popup for assigning attackers or defenders. Each OnShow localizes both text sets
 * and the cancel label. It then shows the defenders texts when the UI is in the SET_DEFENDERS
 * state, and the attackers texts in any other state. ConfirmAction disables UI layer 7 and
 * broadcasts an AssignConfirmationMessage.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.UIMessages;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util.UI;
using Branevia.UI.Base;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Notifications {
    public class ConfirmationPopupViewModel : ViewModel {
        /// <summary>
        /// These are localization keys that can be changed in the Inspector. Each one is resolved
        /// again on every OnShow, so the shown text is whatever the service returns at that moment.
        /// </summary>
        [SerializeField, UsedImplicitly] private string _cancelAssignKey = "ui_text_battle_select_cancel";

        [SerializeField, UsedImplicitly] private string _confirmAttackersTitleKey = "confirm_attackers_title";
        [SerializeField, UsedImplicitly] private string _confirmAttackersMessageKey = "confirm_attackers_message";
        [SerializeField, UsedImplicitly] private string _confirmAttackersBtnTextKey = "confirm_attackers_bt_ok";

        [SerializeField, UsedImplicitly] private string _confirmDefendersTitleKey = "confirm_defenders_title";
        [SerializeField, UsedImplicitly] private string _confirmDefendersMessageKey = "confirm_defenders_message";
        [SerializeField, UsedImplicitly] private string _confirmDefendersBtnTextKey = "confirm_defenders_bt_ok";

        /// <summary>
        /// These cache the localized strings. Both sets are refilled on every OnShow, even though
        /// only one set is shown.
        /// </summary>
        private string _confirmAttackersTitle;
        private string _confirmAttackersMessage;
        private string _confirmAttackersBtnText;

        private string _confirmDefendersTitle;
        private string _confirmDefendersMessage;
        private string _confirmDefendersBtnText;

        public PropertyBinding<string> Title;
        public PropertyBinding<string> Message;
        public PropertyBinding<string> BtnConfirmText;
        public PropertyBinding<string> BtnCancelText;

        private bool _assignDefenders;
        /// <summary>
        /// The same static instance is raised for every confirmation, and no fields are set on it
        /// before raising.
        /// </summary>
        private static readonly AssignConfirmationMessage _confirmationMessage = new AssignConfirmationMessage();

        public void ConfirmAction() {
            UIManager.Instance.DisableLayer(7);
            MessageRouter.RaiseMessage(_confirmationMessage);
        }

        public override void OnShow() {
            var localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();

            _confirmAttackersTitle = localizationService.Localize(_confirmAttackersTitleKey);
            _confirmAttackersMessage = localizationService.Localize(_confirmAttackersMessageKey);
            _confirmAttackersBtnText = localizationService.Localize(_confirmAttackersBtnTextKey);

            _confirmDefendersTitle = localizationService.Localize(_confirmDefendersTitleKey);
            _confirmDefendersMessage = localizationService.Localize(_confirmDefendersMessageKey);
            _confirmDefendersBtnText = localizationService.Localize(_confirmDefendersBtnTextKey);

            BtnCancelText.Value = localizationService.Localize(_cancelAssignKey);

            // The UI state is read at show time, so the choice follows whichever state is active
            // when the popup opens.
            _assignDefenders = UIManagerUtils.IsAtUIState("SET_DEFENDERS");

            if (_assignDefenders) {
                SetDefendersTexts();
            }
            else {
                SetAttackersTexts();
            }

            base.OnShow();
        }

        private void SetAttackersTexts() {
            Title.Value = _confirmAttackersTitle;
            Message.Value = _confirmAttackersMessage;
            BtnConfirmText.Value = _confirmAttackersBtnText;
        }

        private void SetDefendersTexts() {
            Title.Value = _confirmDefendersTitle;
            Message.Value = _confirmDefendersMessage;
            BtnConfirmText.Value = _confirmDefendersBtnText;
        }
    }
}
