/*
 * Carries a dialog's settings as the state argument passed to UIManager's "YES_NO_DIALOGUE" state.
 * It holds localization keys for the title, message and buttons, the confirm and toggle callbacks,
 * and the toggle's starting value.
 */
using System;

namespace Branevia.Pepe.Business.UI.Common.Dialog
{
    /// <summary>
    /// DTO Class Wit fields for dynamic Action dialogues
    /// </summary>
    public class ActionDialogContext
    {
        public EActionDialogueType DialogueType;
        public string DialogueTitleLocKey;
        public string DialogueMessageLocKey;
        public string DialogueConfirmLocKey;
        public string DialogueCancelLocKey;

        public Action ConfirmActionCallback;
        public Action ToggleActionCallback;
        public bool DefaultToggleIsOnValue;
    }
}
