/*
 * Keeps a UI Text's font in step with the localization service's current font mapping. Enabling
 * resolves the service, subscribes to its font-changed event and applies the mapping at once;
 * disabling unsubscribes. The original font and overflow modes are restored whenever no
 * replacement exists.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.Localization {
	[RequireComponent(typeof(Text))]
	public class FontChangeListener : MonoBehaviour {
		[SerializeField]
		[Tooltip("If checked, does not change horizontal/vertical overflow when the default font is replaced")]
		private bool _ignoreOverflowOnFontChanged;
		private Text _text;
		private LocalizationService _localization;
		private bool _hasSavedDefaultFont;
		private Font _defaultFont;
		private HorizontalWrapMode _defaultHWrap;
		private VerticalWrapMode _defaultVWrap;

		private void Awake() {
			_text = GetComponent<Text>();
		}

		private void OnEnable() {
			_localization = Frictionless.ServiceFactory.Instance.Resolve<LocalizationService>();
			// Removing first leaves a single subscription if the handler is still attached.
			_localization.FontChanged -= HandleFontChanged;
			_localization.FontChanged += HandleFontChanged;
			CheckAndReplaceFont();
		}

		private void OnDisable() {
			if (_localization != null) {
				_localization.FontChanged -= HandleFontChanged;
				_localization = null;
			}
		}

		private void HandleFontChanged(object sender, System.EventArgs e) {
			CheckAndReplaceFont();
		}

		private void CheckAndReplaceFont() {
			if (_text.font == null || _localization == null) {
				return;
			}
			SaveDefaultFontData();
			// The lookup always uses the saved original font's name, so repeated switches map from
			// the same key.
			var font = _localization.CurrentFontMapping == null ? null : _localization.CurrentFontMapping.GetReplacement(_defaultFont.name);
			if (font == null) {
				_text.font = _defaultFont;
				_text.horizontalOverflow = _defaultHWrap;
				_text.verticalOverflow = _defaultVWrap;
				return;
			}
			_text.font = font;
			// A replacement font may overflow unless best-fit sizing or the inspector flag
			// prevents it.
			if (!_text.resizeTextForBestFit && !_ignoreOverflowOnFontChanged) {
				_text.horizontalOverflow = HorizontalWrapMode.Overflow;
				_text.verticalOverflow = VerticalWrapMode.Overflow;
			}
		}

		private void SaveDefaultFontData() {
			// Saving happens once, so later calls never record a replacement font as the default.
			if (_hasSavedDefaultFont) {
				return;
			}
			_hasSavedDefaultFont = true;
			if (_text != null) {
				_defaultFont = _text.font;
				_defaultHWrap = _text.horizontalOverflow;
				_defaultVWrap = _text.verticalOverflow;
			}
		}
	}
}
