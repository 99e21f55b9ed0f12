/*
 * Sets text on a UI Text component and swaps its font according to the localization service's
 * current font mapping. The service is resolved once and shared statically by all instances. While
 * enabled, an instance checks its font on enable and on every FontChanged event. The font found on
 * the first check is kept as the default, which mappings are looked up by and restored to.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Frictionless;
using Branevia.Pepe.Common.Localization;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
	[RequireComponent(typeof(Text))]
	public class BaseTextBinding : Binding
	{
		[SerializeField] bool _isUpperCase;
		[SerializeField] private Text _text;
		[SerializeField] private ContentSizeFitter _sizeFitter;
		[SerializeField] private bool _ignoreContentSizeFitter;
		[SerializeField, Tooltip("If checked, does not change horizontal/vertical overflow when the default font is replaced")] private bool _ignoreOverflowOnFontChanged;

		private bool _hasSavedDefaultFont;
		private Font _defaultFont;
		private HorizontalWrapMode _defaultHWrap;
		private VerticalWrapMode _defaultVWrap;

		protected static LocalizationService _localization;

		protected override void Awake()
		{
			if(_localization == null)
				_localization = ServiceFactory.Instance.Resolve<LocalizationService>();
			
			if (_text == null)
				_text = GetComponent<Text>();

			if (!_ignoreContentSizeFitter && _sizeFitter == null)
				_sizeFitter = GetComponent<ContentSizeFitter>();
			
			base.Awake();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
		
			if( _localization != null )
			{
				_localization.FontChanged -= HandleFontChanged;
				// Removing the handler before adding it keeps it from being subscribed twice.
				_localization.FontChanged += HandleFontChanged;
				CheckAndReplaceFont();
			}
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			if( _localization != null )
			{
				_localization.FontChanged -= HandleFontChanged;
			}
		}

		public static void ResetLocalizationServiceReference()
		{
			// Clearing the shared reference makes the next Awake resolve the service again.
			_localization = null;
		}

		protected void SetText( [CanBeNull] string text )
		{
			_text.text = _isUpperCase && !string.IsNullOrEmpty(text) ? text.ToUpper() : text;

			// Rebuilds the layout right away so the size fitter matches the new text.
			if (_sizeFitter != null)
			{
				_sizeFitter.SetLayoutHorizontal();
				_sizeFitter.SetLayoutVertical();
			}
		}

		private void SaveDefaultFontData()
		{
			if ( _hasSavedDefaultFont ) return;
			_hasSavedDefaultFont = true;

			if ( _text != null )
			{
				_defaultFont = _text.font;
				_defaultHWrap = _text.horizontalOverflow;
				_defaultVWrap = _text.verticalOverflow;
			}
		}

		private void HandleFontChanged( object sender, EventArgs e )
		{
			CheckAndReplaceFont();
		}

		private void CheckAndReplaceFont()
		{
			if ( _text == null || _text.font == null ) return;
			SaveDefaultFontData();

			// Replacements are looked up by the saved default font's name, so every change maps
			// from the original font, not from an earlier replacement.
			var fontReplacement = _localization.CurrentFontMapping == null ? null : _localization.CurrentFontMapping.GetReplacement( _defaultFont.name );
			if ( fontReplacement == null )
			{
				_text.font = _defaultFont;
				_text.horizontalOverflow = _defaultHWrap;
				_text.verticalOverflow = _defaultVWrap;
			} else
			{
				_text.font = fontReplacement;
				// Overflow is opened so text in the replacement font is not wrapped or cut off,
				// unless best fit is on or the inspector flag keeps the current settings.
				if ( !_text.resizeTextForBestFit && !_ignoreOverflowOnFontChanged )
				{
					_text.horizontalOverflow = HorizontalWrapMode.Overflow;
					_text.verticalOverflow = VerticalWrapMode.Overflow;
				}
			}
		}
	}
}
