using UnityEngine;

namespace Branevia.Pepe.Common.Util
{
    /// <summary>
    /// Places UI over a point of the world: the canvas position (from the canvas centre) that the
    /// camera sees the point at.
    /// </summary>
    public class WorldToCanvasPosition
    {
        public Vector2 ConvertWorldToCanvasPosition(RectTransform canvas, Camera camera, Vector3 worldPosition)
        {
            Vector3 viewport = camera.WorldToViewportPoint(worldPosition);
            Vector2 size = canvas.sizeDelta;
            return new Vector2(viewport.x * size.x - size.x * 0.5f, viewport.y * size.y - size.y * 0.5f);
        }
    }
}
