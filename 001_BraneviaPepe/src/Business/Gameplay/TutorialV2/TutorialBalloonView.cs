/*
 * Maps the descriptor's presets to RectTransform anchor and pivot values through two lookup
 * switches, and looks up the text through the LocalizationService resolved from the
 * ServiceFactory. Layout and text are set before the object is activated.
 */
using Branevia.Pepe.Business.Gameplay.TutorialV2.StepBehaviours;
using Branevia.Pepe.Common.Localization;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2
{
	/// <summary>
	/// Speech balloon of the tutorial. Show lays it out from the step's descriptor (anchor, pivot,
	/// position and size, scaled by the screen ratio) and writes its localized text; a null
	/// descriptor hides it.
	/// </summary>
	public class TutorialBalloonView : MonoBehaviour
	{
		[SerializeField] private Text _text;

		private RectTransform _rectTransform;

		[UsedImplicitly]
		private void Awake()
		{
			// Cached here; Show fetches it again if it runs before Awake has.
			_rectTransform = GetComponent<RectTransform>();
		}

		public void Show(BalloonDescriptor attrs, float ratio)
		{
			if (attrs == null)
			{
				Hide();
				return;
			}

			// Show can be called before Awake, for example on an object that has never been
			// active, so the component is fetched here as well.
			if (_rectTransform == null)
			{
				_rectTransform = GetComponent<RectTransform>();
			}

			if (_rectTransform != null)
			{
				Vector2 anchorMin, anchorMax;
				GetAnchors(attrs.Anchor, out anchorMin, out anchorMax);
				_rectTransform.anchorMin        = anchorMin;
				_rectTransform.anchorMax        = anchorMax;
				_rectTransform.pivot            = GetPivot(attrs.Pivot);
				// Only the position is scaled by the ratio, not the size. With a stretch anchor,
				// sizeDelta is an offset from the anchored area rather than an absolute size.
				_rectTransform.sizeDelta        = new Vector2(attrs.Width, attrs.Height);
				// Example: X 100, Y -40 and ratio 1.5 give an anchored position of (150, -60).
				_rectTransform.anchoredPosition = new Vector2(attrs.X, attrs.Y) * ratio;
			}

			if (_text != null)
			{
				_text.text = Localize(attrs.LocalizationKey);
			}

			// Activated last, so the balloon appears with its new layout and text already in
			// place.
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		private static string Localize(string key)
		{
			// A missing key gives an empty text and skips the lookup.
			if (string.IsNullOrEmpty(key))
			{
				return string.Empty;
			}

			var localization = ServiceFactory.Instance.Resolve<LocalizationService>();
			// Without the service, the key itself is shown.
			return localization != null ? localization.Localize(key) : key;
		}

		private static Vector2 GetPivot(EPivotPresets pivot)
		{
			switch (pivot)
			{
				case EPivotPresets.TopLeft:      return new Vector2(0f, 1f);
				case EPivotPresets.TopCenter:    return new Vector2(0.5f, 1f);
				case EPivotPresets.TopRight:     return new Vector2(1f, 1f);
				case EPivotPresets.MiddleLeft:   return new Vector2(0f, 0.5f);
				case EPivotPresets.MiddleRight:  return new Vector2(1f, 0.5f);
				case EPivotPresets.BottomLeft:   return new Vector2(0f, 0f);
				case EPivotPresets.BottomCenter: return new Vector2(0.5f, 0f);
				case EPivotPresets.BottomRight:  return new Vector2(1f, 0f);
				// Any other value, including a centre preset, falls back to the centre.
				default:                         return new Vector2(0.5f, 0.5f);
			}
		}

		private static void GetAnchors(EAnchorPresets anchor, out Vector2 min, out Vector2 max)
		{
			switch (anchor)
			{
				// Corner and edge presets set min and max to one point, so the rect keeps the size
				// given in sizeDelta.
				case EAnchorPresets.TopLeft:           min = max = new Vector2(0f, 1f);   return;
				case EAnchorPresets.TopCenter:         min = max = new Vector2(0.5f, 1f); return;
				case EAnchorPresets.TopRight:          min = max = new Vector2(1f, 1f);   return;
				case EAnchorPresets.MiddleLeft:        min = max = new Vector2(0f, 0.5f); return;
				case EAnchorPresets.MiddleRight:       min = max = new Vector2(1f, 0.5f); return;
				case EAnchorPresets.BottomLeft:        min = max = new Vector2(0f, 0f);   return;
				case EAnchorPresets.BottonCenter:      min = max = new Vector2(0.5f, 0f); return;
				case EAnchorPresets.BottomRight:       min = max = new Vector2(1f, 0f);   return;
				// Stretch presets spread min and max along an axis, so the rect spans that axis
				// and sizeDelta is added to its extent; BottomStretch gives the same anchors as
				// HorStretchBottom.
				case EAnchorPresets.BottomStretch:     min = new Vector2(0f, 0f);   max = new Vector2(1f, 0f);   return;
				case EAnchorPresets.VertStretchLeft:   min = new Vector2(0f, 0f);   max = new Vector2(0f, 1f);   return;
				case EAnchorPresets.VertStretchRight:  min = new Vector2(1f, 0f);   max = new Vector2(1f, 1f);   return;
				case EAnchorPresets.VertStretchCenter: min = new Vector2(0.5f, 0f); max = new Vector2(0.5f, 1f); return;
				case EAnchorPresets.HorStretchTop:     min = new Vector2(0f, 1f);   max = new Vector2(1f, 1f);   return;
				case EAnchorPresets.HorStretchMiddle:  min = new Vector2(0f, 0.5f); max = new Vector2(1f, 0.5f); return;
				case EAnchorPresets.HorStretchBottom:  min = new Vector2(0f, 0f);   max = new Vector2(1f, 0f);   return;
				case EAnchorPresets.StretchAll:        min = new Vector2(0f, 0f);   max = new Vector2(1f, 1f);   return;
				default:                               min = max = new Vector2(0.5f, 0.5f); return;
			}
		}
	}
}
