/*
 * Sizes its RectTransform to a reference rect plus fixed borders once the reference is wider than
 * a limit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Misc
{
    [RequireComponent(typeof(RectTransform))]
	public class UIRectCopyWithBorder : MonoBehaviour {

	    [SerializeField] private float _limit = .5f;

		[SerializeField] private RectTransform _rectReference;
		[SerializeField] private Vector2 _borders;

	    private RectTransform _myRect;

		private void OnEnable(){
			if(_myRect == null)
				_myRect = GetComponent<RectTransform>();

			StartCoroutine(WaitRectSize());
		}

		private IEnumerator WaitRectSize()
		{
		    // Polls each frame while the reference width is at or below _limit; disabling stops
		    // the wait, and the next enable restarts it.
		    while (_rectReference.sizeDelta.x <= _limit)
		        yield return null;

		    // E.g. a reference of 200x50 with borders (20,10) gives 220x60.
		    _myRect.sizeDelta = _rectReference.sizeDelta + _borders;
		}

	}
}
