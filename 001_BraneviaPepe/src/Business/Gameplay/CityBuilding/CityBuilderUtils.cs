using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    public static class CityBuilderUtils
    {
        /// <summary>
        /// The screen shape the city's camera targets are laid out for (16:9).
        /// </summary>
        public const float ReferenceAspect = 16f / 9f;

        /// <summary>
        /// World units the target moves along the city's depth per unit of aspect below the
        /// reference, so a narrower screen keeps the target clear of the bottom panels.
        /// </summary>
        public const float OffsetPerAspectUnit = 5f;

        /// <summary>
        /// The camera target (x, depth) for a point of the city on this screen's shape.
        /// </summary>
        public static Vector2 AppendAspectRatioDependentCameraOffset(this Vector2 position)
        {
            float aspect = Screen.height > 0 ? (float) Screen.width / Screen.height : ReferenceAspect;
            return new Vector2(position.x, position.y + (ReferenceAspect - aspect) * OffsetPerAspectUnit);
        }
    }
}
