/*
 * Fades a background in by smoothing a shader alpha toward a target value, and deactivates it once
 * the alpha falls to 0.02 or below. InitializeBackground turns this one on and sets every other
 * controller under the same parent to fade to zero, so showing one background fades out its
 * siblings.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Misc
{
	public class UIBackgroundController : MonoBehaviour
	{
	    private Renderer _renderer;

		private float _nextAlphaValue;

		private float _alphaTrans;
		private float _velocityReference;

	    private UIBackgroundController _myBackground;
	    private UIBackgroundController[] _otherBackgrounds;

	    private int _alphaPropertyId;

		[UsedImplicitly]
		private void Awake(){
			_renderer = GetComponent<Renderer>();
		    _myBackground = GetComponent<UIBackgroundController>();
		    // The list includes inactive siblings and this object itself.
		    _otherBackgrounds = transform.parent.GetComponentsInChildren<UIBackgroundController>(true);

			// The start value is above the 0.02 cutoff, so Update begins fading in instead of
			// deactivating.
			_alphaTrans = 0.05f;

		    _alphaPropertyId = Shader.PropertyToID("_AlphaTrans");

			_renderer.material.SetFloat (_alphaPropertyId, _alphaTrans);
			_nextAlphaValue = 1;
		}

		[UsedImplicitly]
		private void Update(){
			if (_alphaTrans > 0.02) {
				_alphaTrans = Mathf.SmoothDamp(_alphaTrans, _nextAlphaValue , ref _velocityReference , 0.3f);
				_renderer.material.SetFloat(_alphaPropertyId , _alphaTrans);
			} else
				_renderer.gameObject.SetActive(false);
		}

		public void InitializeBackground (){
			gameObject.SetActive (true);
			_nextAlphaValue = 1;

			// Adding 0.05 lifts a background that had faded below the cutoff so it passes Update's
			// check again.
			_alphaTrans = _alphaTrans + 0.05f;

		    if (_otherBackgrounds == null)
		        return;

		    for (int i = 0; i < _otherBackgrounds.Length; i++)
		    {
		        // Skips the controller found on this object so that it keeps fading in.
		        if (_otherBackgrounds[i] == _myBackground)
		            continue;

		        _otherBackgrounds[i]._nextAlphaValue = 0;
            }
		}

	}
}
