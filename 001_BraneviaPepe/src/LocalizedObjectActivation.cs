/*
 * Shows or hides its GameObject on each enable, depending on whether the current language from the
 * resolved LocalizationService is in a serialized list, with an optional inversion.
 */
using System.Collections.Generic;
using Frictionless;
using UnityEngine;
using Branevia.Pepe.Common.Localization;

public class LocalizedObjectActivation : MonoBehaviour
{
    #region Private & Protected Fields

    [SerializeField]
    private List<SystemLanguage> _languageToHandleActivation;
    [SerializeField]
    private bool _inverse;

    public SystemLanguage currentLanguage;
    public bool containsCurrent;
    #endregion


    #region Properties

    /// <summary>
    /// True unless inverted; it is the state applied when the current language is in the list.
    /// </summary>
    private bool SetActive
    {
        get
        {
            return !_inverse;
        }
    }

    #endregion

    #region Initializing, Working methods and events

    private void OnEnable()
    {
        currentLanguage = ServiceFactory.Instance.Resolve<LocalizationService>().CurrentLanguage;
        containsCurrent = _languageToHandleActivation.Contains(currentLanguage);
        // A listed language gives SetActive, any other gives its opposite; e.g. list {French}, not
        // inverted, English current: the object hides itself and stays hidden until something else
        // reactivates it.
        gameObject.SetActive(containsCurrent ? SetActive : !SetActive);
    }

    #endregion
}
