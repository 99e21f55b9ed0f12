/*
 * Shows a localized format string filled with the bound value. The LocalizationService is resolved
 * on first use, the string for _localizationKey is formatted with the value as argument {0}, and
 * the StringBuilder is reused by resetting its length on each call.
 */
using System.Text;
using Branevia.Pepe.Common.Localization;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
    public class LocalizedFormatTextBinding : BaseTextBinding
    {
        [SerializeField, UsedImplicitly]
        private string _localizationKey;
        private readonly StringBuilder _stringBuilder;
        private LocalizationService _localizationService;
        protected LocalizedFormatTextBinding()
        {
            _stringBuilder = new StringBuilder(20);
        }
        protected override void SetValue(object obj)
        {
            if (_localizationService == null)
            {
                _localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
            }
            _stringBuilder.Length = 0;
            // A localized string that refers to any placeholder beyond {0} makes AppendFormat
            // throw a FormatException.
            _stringBuilder.AppendFormat(_localizationService.Localize(_localizationKey), obj);
            SetText(_stringBuilder.ToString());
        }
    }
}
