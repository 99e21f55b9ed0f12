/*
 * Sets "_TintColor" on this object's MeshRenderer material to the Color of the entry that
 * IndexedSource returns for the bound value. When no entry is found, the color is left unchanged.
 */
using UnityEngine;
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Common.MVVM.Attributes;

namespace Branevia.Pepe.Common.MVVM
{
	[BindingTypes(new[]
	{
		typeof(Indexed2DValue)
	})]
	[RequireComponent(typeof(MeshRenderer))]
	public class MeshColorBinding : Binding
	{
		protected Indexed2DValue _index;

		public MeshMaterialInfoDataSource IndexedSource;
		
		protected override void SetValue(object val)
		{
			MeshRenderer meshRend = GetComponent<MeshRenderer>();
			MeshMaterialInfo value = IndexedSource.GetData(val);
			if (value != null)
			{
				meshRend.material.SetColor("_TintColor", value.Color);
			}
		}
	}
}
