/*
 * Places its RectTransform each frame, also in edit mode, between two reference rects by
 * followRatio, plus a random offset that is chosen on enable and scaled per axis.
 */
using UnityEngine;
using JetBrains.Annotations;

namespace Branevia.Pepe.Misc
{   
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
	public class UIRectLerp : MonoBehaviour
	{
		public RectTransform positionStart;
		public RectTransform positionEnd;

		[Range(0f,1f)]
		public float followRatio;
		[Range(0f, 1f)]
		public float xOffsetRatio;
		[Range(0f, 1f)]
		public float yOffsetRatio;

	    private RectTransform _myRectTranform;

	    private float _xOffset;
	    private float _yOffset;

	    [UsedImplicitly]
		private void OnEnable(){
			_myRectTranform = GetComponent<RectTransform> ();
			// Chosen once per enable: up to 110 horizontally and 60 vertically, later scaled by
			// the offset ratios.
			_xOffset = Random.Range (-110f, 110f);
			_yOffset = Random.Range (-60f, 60f);
		}

	    [UsedImplicitly]
		void Update(){
			AdjustPosition ();
		}

		private void AdjustPosition(){
		    if (positionStart == null || positionEnd == null)
		        return;

			// E.g. start 0 and end 200 on x at ratio 0.5 give 100, and an offset of 80 at ratio
			// 0.5 adds 40, so x is 140.
			var interpolatedPosition = Vector3.Lerp(positionStart.localPosition, positionEnd.localPosition,followRatio) 
			                           + new Vector3 (_xOffset * xOffsetRatio, _yOffset * yOffsetRatio, 0);

			_myRectTranform.localPosition = interpolatedPosition;
		}

	}
}
