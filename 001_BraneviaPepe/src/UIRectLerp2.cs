/*
 * Per-axis variant of UIRectLerpGlobal: each frame, in edit mode too, places this RectTransform
 * between two RectTransforms' local positions by followRatio, adding random x and y offsets chosen
 * on enable and scaled by their ratios.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIRectLerp2 : MonoBehaviour
{
	public RectTransform positionStart;
	public RectTransform positionEnd;

	private float xOffset;
	private float yOffset;

	[Range(0f, 1f)]
	public float followRatio;
	[Range(0f, 1f)]
	public float xOffsetRatio;
	[Range(0f, 1f)]
	public float yOffsetRatio;

	private RectTransform myRectTranform;

	private void OnEnable()
  {
		myRectTranform = GetComponent<RectTransform>();

		// Offsets are redrawn on every enable, within plus or minus 110 on x and 60 on y.
		xOffset = Random.Range(-110f, 110f);
		yOffset = Random.Range(-60f, 60f);
	}

	private void Update()
  {
		AdjustPosition();
	}

	void AdjustPosition()
  {
		// Same result as UIRectLerpGlobal, per axis; e.g. ratio 0.5 between x 0 and 100, offset 40 at
		// ratio 0.5, gives x 70.
		var x = Mathf.Lerp(positionStart.localPosition.x, positionEnd.localPosition.x, followRatio) + xOffset * xOffsetRatio;
		var y = Mathf.Lerp(positionStart.localPosition.y, positionEnd.localPosition.y, followRatio) + yOffset * yOffsetRatio;
		// The z axis gets no offset, the same as the zero z term in UIRectLerpGlobal.
		var z = Mathf.Lerp(positionStart.localPosition.z, positionEnd.localPosition.z, followRatio);
		var pos = new Vector3(x, y, z);

		myRectTranform.localPosition = pos;
	}
}
