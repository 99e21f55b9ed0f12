using Frictionless;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.Localization
{
    /// <summary>
    /// Shows the localized text of its key on the Text beside it, each time it is enabled. The
    /// localization service is shared by all of them; ResetLocalizationServiceReference makes the
    /// next one resolve it again.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class LocalizationComponent : MonoBehaviour
    {
        private static LocalizationService _localization;

        [SerializeField]
        private string _key;

        public static void ResetLocalizationServiceReference()
        {
            _localization = null;
        }

        private void OnEnable()
        {
            if (_localization == null)
            {
                _localization = ServiceFactory.Instance.Resolve<LocalizationService>();
            }

            GetComponent<Text>().text = _localization.Localize(_key);
        }
    }
}
