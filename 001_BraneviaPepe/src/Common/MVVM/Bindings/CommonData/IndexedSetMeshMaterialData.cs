/*
 * Returns a MeshMaterialInfo from a flat list. A Sprite selects the first entry whose material
 * name exactly matches the sprite's name, and an int selects the entry at that index; otherwise
 * the result is null.
 */
using System;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings.CommonData
{
	public class IndexedSetMeshMaterialData : MeshMaterialInfoDataSource
	{
		public MeshMaterialInfo[] Sources;

		public override MeshMaterialInfo GetData(object val)
		{
			Sprite sprite = val as Sprite;
			if (sprite != null)
			{
				foreach (var source in Sources)
				{
					if (source.Material.name.Equals(sprite.name, StringComparison.Ordinal))
					{
						return source;
					}
				}
			}
			else if (val is int)
			{
				int index = (int)val;
				if (index > -1 && index < Sources.Length)
				{
					return Sources[index];
				}
			}

			return null;
		}
	}
}
