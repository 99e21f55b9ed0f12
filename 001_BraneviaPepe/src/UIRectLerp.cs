/*
 * Each frame, in edit mode too, places this RectTransform at followRatio between two
 * RectTransforms' local positions, plus a random offset scaled per axis.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIRectLerpGlobal : MonoBehaviour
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

		// Redrawn on every enable, e.g. xOffset 50 with xOffsetRatio 1 and followRatio 0 gives the
		// start x plus 50.
		xOffset = Random.Range(-110f, 110f);
		yOffset = Random.Range(-60f, 60f);
	}

	private void Update()
  {
		AdjustPosition();
	}

	void AdjustPosition()
  {
		var pos = Vector3.Lerp(positionStart.localPosition, positionEnd.localPosition, followRatio);
		pos += new Vector3(xOffset * xOffsetRatio, yOffset * yOffsetRatio, 0);

		myRectTranform.localPosition = pos;
	}
}
