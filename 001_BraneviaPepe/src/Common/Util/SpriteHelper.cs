/*
 * Wraps a whole texture in a sprite pivoted at its centre; a null or destroyed texture gives null.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.Util
{
    public static class SpriteHelper
    {
        public static Sprite CreateSprite(this Texture2D texture)
        {
            if (texture == null)
            {
                return null;
            }

            return Sprite.Create(texture,
                                            new Rect(0, 0, texture.width, texture.height),
                                            new Vector2(.5f, .5f));
        }
    }
}
