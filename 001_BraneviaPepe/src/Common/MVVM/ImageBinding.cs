/*
 * Shows a bound Sprite as the Image's override sprite and hides the Image for null or any
 * non-Sprite value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM
{
	[RequireComponent(typeof(Image))]
	[Attributes.BindingTypes(typeof(Sprite))]
	public class ImageBinding : Binding
	{
		protected Image _image;
	    public bool SetNativeSizeAfterBinding;
	    /// <summary>
	    /// Resource name of the material used instead of the default one; empty selects
	    /// material_icon_material.
	    /// </summary>
	    public string CustomMaterial = string.Empty;

		protected override void Awake()
		{
			_image = GetComponent<Image>();
			base.Awake();
		}

		protected override void SetValue(object val)
		{
			var sprite = val as Sprite;
			_image.enabled = sprite != null;
			if (_image.enabled)
			{
			    _image.overrideSprite = val as Sprite;
			    // Only an image still on its default material is switched, so a material set by
			    // hand is kept.
			    if (_image.material == _image.defaultMaterial)
			    {
			        _image.material = Resources.Load<Material>(string.IsNullOrEmpty(CustomMaterial)? "material_icon_material" : CustomMaterial);
			    }

			    // When the flag is set, the image is also resized to the sprite's native size.
			    if (SetNativeSizeAfterBinding)
			    {
			        _image.overrideSprite = sprite;
                    if (_image.material == _image.defaultMaterial)
                    {
                        _image.material = Resources.Load<Material>(string.IsNullOrEmpty(CustomMaterial) ? "material_icon_material" : CustomMaterial);
                    }
                    if (SetNativeSizeAfterBinding)
                    {
                        _image.SetNativeSize();
                    }
                }
			}
		}
	}
}
