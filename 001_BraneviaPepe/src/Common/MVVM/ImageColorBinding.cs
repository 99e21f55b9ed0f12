/*
 * Colours an Image with one entry of the colour set that IndexedSource returns for the bound index
 * value.
 */
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM
{
	[RequireComponent(typeof(Image))]
	[Attributes.BindingTypes(typeof(Indexed2DValue))]
	public class ImageColorBinding : Binding
	{
		public int ColorIndex;

		protected Indexed2DValue _index;

		public EvoMaterialInfoDataSource IndexedSource;

		protected override void SetValue(object val)
		{
			var image = GetComponent<Image>();
			var color = IndexedSource.GetData(val);
			// No colour set for the value leaves the colour unchanged.
			if (color != null)
			{
				if (color.Colors.Length > ColorIndex)
				{
					image.color = color.Colors[ColorIndex];
				}
				else
				{
					// A set with too few colours is reported instead of being applied.
					Debug.LogError("Error in color configuration. " + IndexedSource.name + " does not have color " + ColorIndex + " on index (" + _index.X + ","  + _index.Y + ")");
				}
			}
		}
	}
}
