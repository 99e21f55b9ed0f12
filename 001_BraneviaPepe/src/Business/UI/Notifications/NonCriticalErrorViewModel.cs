/*
 * Fills two bindings with localization keys for a non-critical error popup. When a
 * NonCriticalErrorContext is passed, its keys are used. Any other data, null included, leaves the
 * Inspector defaults in place.
 */
using Branevia.Pepe.Common.MVVM;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Notifications {
    public class NonCriticalErrorViewModel : ViewModel {
        [UsedImplicitly] public PropertyBinding<string> HeaderTitleLocKey;
        [UsedImplicitly] public PropertyBinding<string> ErrorMsgLocKey;

        [SerializeField] private string defaultNonCriticalErrorTitle = "default_non_critical_error_title";
        [SerializeField] private string defaultNonCriticalErrorMsg = "default_non_critical_error_msg";
        
        public override void SetData(object data) {
            var context = data as NonCriticalErrorContext;

            var errorTitleKey = defaultNonCriticalErrorTitle;
            var errorMsgKey = defaultNonCriticalErrorMsg;
            
            // A context replaces both keys, even if one of its fields is null or empty.
            if (context != null) {
                errorTitleKey = context.HeaderTitleLocKey;
                errorMsgKey = context.ErrorMsgLocKey;
            }
            
            HeaderTitleLocKey.Value = errorTitleKey;
            ErrorMsgLocKey.Value = errorMsgKey;
            
            base.SetData(data);
        }
    }

    /// <summary>
    /// Plain data passed through SetData. Both fields hold localization keys rather than display
    /// text.
    /// </summary>
    public class NonCriticalErrorContext {
        public string HeaderTitleLocKey;
        public string ErrorMsgLocKey;
    }
}
