/*
 * Serializable group of sprite, material and color for one image entry.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
	[System.Serializable]
	public class ImageMaterialInfo
	{
		public Sprite Source;
		public Material Material;
		public Color Color;
	}
}
