/*
 * Recomputes child positions on enable, and in LateUpdate whenever the number of active children
 * differs from the last arrangement. Only activeSelf counts, and only the width of the arc
 * (MaxAngle minus MinAngle) is used; StartAngle alone sets where placement begins.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Gacha
{
    /// <summary>
    /// Places the active children evenly on a circle of radius Distance, from StartAngle over the
    /// arc between MinAngle and MaxAngle (degrees, counter-clockwise). The wheel's wedges stand on
    /// it.
    /// </summary>
    public class RadialLayout : MonoBehaviour
    {
        public float Distance = 100f;
        public float StartAngle;
        public float MinAngle;
        public float MaxAngle = 360f;

        private int _arrangedCount = -1;

        private void OnEnable()
        {
            Arrange();
        }

        /// <summary>
        /// Other changes, such as a new Distance or a reordered child, take effect only at the next
        /// call of Arrange.
        /// </summary>
        private void LateUpdate()
        {
            if (CountActiveChildren() != _arrangedCount)
            {
                Arrange();
            }
        }

        public void Arrange()
        {
            var count = CountActiveChildren();
            _arrangedCount = count;
            // With no active child there is nothing to place, but the count is still stored.
            if (count == 0)
            {
                return;
            }

            // The arc is divided by the count, not by count minus one, so a full circle has no
            // overlap. Example: 0 to 360 with 4 children from StartAngle 90 gives 90, 180, 270 and
            // 360.
            var step = (MaxAngle - MinAngle) / count;
            var angle = StartAngle;
            for (var i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                if (!child.gameObject.activeSelf)
                {
                    continue;
                }

                var radians = angle * Mathf.Deg2Rad;
                child.localPosition = new Vector3(Mathf.Cos(radians) * Distance, Mathf.Sin(radians) * Distance, 0f);
                angle += step;
            }
        }

        private int CountActiveChildren()
        {
            var count = 0;
            for (var i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).gameObject.activeSelf)
                {
                    count++;
                }
            }
            return count;
        }
    }
}
