/*
 * Shows a localized loading error message and, on click, records a client reset tagged with the
 * current UI state before resetting the game.
 */
using Frictionless;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using UnityEngine;

public class LoadingErrorViewModel : ViewModel
{
    public PropertyBinding<string> ErrorMsgDetails;

    [SerializeField]
    private string _fallbackErrorMessage = "critical_error_message";

    public override void SetData(object obj)
    {
        string errorKey = obj.ToString();
        // An empty error key falls back to the serialized default message key.
        string key = !string.IsNullOrEmpty(errorKey) ? errorKey : _fallbackErrorMessage;
        var localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
        ErrorMsgDetails.Value = localizationService.Localize(key);
    }

    public void OnClick()
    {
        var uiManager = Branevia.UI.Base.UIManager.Instance;
        // Uses the first current state, or "NONE" when there is none, and joins it directly to the
        // shown message text for tracking.
        string state = uiManager.CurrentStates.Count > 0 ? uiManager.CurrentStates[0] : "NONE";
        AnalyticsManager.Instance.TrackClientReset(state + ErrorMsgDetails.Value, true);

        ServiceFactory.Instance.Resolve<PepeSceneManager>().ResetGame();
    }
}
