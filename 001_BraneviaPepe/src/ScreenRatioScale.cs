/*
 * Sets a uniform scale on its RectTransform from the screen aspect ratio each time it is enabled.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScreenRatioScale : MonoBehaviour
{

    public float MinAspectRatio = 1.33f;
    public float MaxAspectRatio = 1.77f;
    public float MinScale = 1f;
    public float MaxScale = 1.25f;

    void OnEnable()
    {
        AdjustScale();
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void AdjustScale()
    {

        var aspectRatio = (float)Screen.width / Screen.height;
        var lerpFactor = Mathf.InverseLerp(MinAspectRatio, MaxAspectRatio, aspectRatio);

        var rectTransform = this.GetComponent<RectTransform>();
        // Wider screens get a smaller scale: 1.33 or narrower gives 1.25, 1.77 or wider gives 1,
        // and 1.55 is halfway at 1.125.
        var scaleValue = Mathf.Lerp(MaxScale, MinScale, lerpFactor);
        var targetScale = new Vector3(scaleValue, scaleValue, scaleValue);

        rectTransform.localScale = targetScale;
    }

}
