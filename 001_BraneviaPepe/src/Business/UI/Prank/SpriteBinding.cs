/*
 * Unity binding that puts a bound Sprite on the Image of the same GameObject. A value that is not
 * a Sprite casts to null and clears the image.
 */
using UnityEngine;
using UnityEngine.UI;
using Branevia.Pepe.Common.MVVM;
using JetBrains.Annotations;

namespace Branevia.Pepe.Business.UI.Prank
{
    [RequireComponent(typeof(Image))]
    public class SpriteBinding : Binding
    {
        private Image image;

        protected override void Awake()
        {
            this.image = GetComponent<Image>();
            base.Awake();
        }

        protected override void SetValue(object val)
        {
            Sprite img = val as Sprite;
            image.sprite = img;
        }
    }
}
