/*
 * On enable, sets a uniform local scale from the list entry whose ratio matches the screen's
 * width-to-height ratio, with both rounded to whole numbers. With no match, the scale is left
 * unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Misc
{
    public class ChangeScaleDependingOnAspectRatio : MonoBehaviour
    {
        [SerializeField]
        private List<RatioXScale> _ratioXScaleList = new List<RatioXScale>();

        private void DoScaling()
        {
            for (int i = 0; i < _ratioXScaleList.Count; i++)
            {
                // Example: 1920×1080 gives 1.78, which rounds to 2 and so matches an entry of 2.17
                // but not one of 1.33. When several entries match, the last one wins.
                if (Mathf.Round(((float)Screen.width/Screen.height)) == Mathf.Round(_ratioXScaleList[i].Ratio))
                {
                    transform.localScale = _ratioXScaleList[i].GetScale();
                }
            }
        }

        private void OnEnable()
        {
            DoScaling();
        }
        
        [System.Serializable]
        private class RatioXScale
        {
            public float Ratio;
            public float UniformScale;

            public RatioXScale(float ratio, float uniformScale)
            {
                this.Ratio = ratio;
                this.UniformScale = uniformScale;
            }
            
            public Vector3 GetScale()
            {
                return new Vector3(UniformScale, UniformScale, UniformScale);
            }
        }
    }
}
