using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    public static class InputHelper
    {
        /// <summary>
        /// Gets the current touch data.
        /// </summary>
        /// <param name="touches">A container of <see cref="TouchData"/> with a predefined size(number of TouchData items be greater or equal to 2. 2 being the maximum number of touches currently supported by this method </param>
        /// <param name="maximumAllowedTouches">Specify the amount of touches to extract the data from. Defaults to the size of the passed in array.</param>
        public static int GetTouchData(ref TouchData[] touches, int maximumAllowedTouches = -1)
        {
            // Fills at most min(Input.touchCount, maximumAllowedTouches) entries. The array must
            // be at least that long, and entries beyond the count are left unchanged.
            int currentTouchCount = 0;
            if (maximumAllowedTouches == -1)
            {
                maximumAllowedTouches = touches.Length;
            }
            currentTouchCount = Mathf.Min(Input.touchCount, maximumAllowedTouches);
            for (int i = 0; i < currentTouchCount; i++)
            {
                var inputTouch = Input.GetTouch(i);
                touches[i].Position = inputTouch.position;
                touches[i].DeltaPosition = inputTouch.deltaPosition;
                touches[i].Phase = inputTouch.phase;
                touches[i].FingerId = inputTouch.fingerId;
            }

            return currentTouchCount;
        }

        /// <summary>
        /// With no touches this returns 1. When there are two or more touches, the second is marked
        /// Ended once; the next call then returns 1.
        /// </summary>
        private static int CleanUp(ref TouchData[] touches, int currentTouchCount)
        {
            //expecting the other ones not to use this low-level api, therefore we can just operate on at most one touch
            if (currentTouchCount < 1)
            {
                return 1; 
            }
            else if (currentTouchCount > 1)
            {
                if (touches[1].Phase != TouchPhase.Ended)
                {
                    touches[1].Phase = TouchPhase.Ended;
                }
                else
                {
                    return 1; 
                }
            }

            return currentTouchCount;
        }
    }
}
