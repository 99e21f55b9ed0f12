/*
 * Same lookup as the image version, but for MeshMaterialInfo. An int i picks Sources[i] of the
 * first list when 0 ≤ i < its length, and an Indexed2DValue picks SourcesList[X].Sources[Y];
 * anything else returns null. For example, index 2 with a three-entry first list returns its third
 * entry.
 */
namespace Branevia.Pepe.Common.MVVM.Bindings.CommonData
{
	public class Indexed2DSetMeshMaterialData : MeshMaterialInfoDataSource
	{
		public MeshMaterialSourceList[] SourcesList;

		public override MeshMaterialInfo GetData(object indexObject)
		{
			if (indexObject is int)
			{
				int i = (int)indexObject;
				if (SourcesList != null && SourcesList.Length > 0 && i < SourcesList[0].Sources.Length && i > -1)
				{
					return SourcesList[0].Sources[i];
				}
			}
			else if (indexObject is Indexed2DValue)
			{
				var indexed2DValue = (Indexed2DValue)indexObject;
				if (SourcesList != null && indexed2DValue.X < SourcesList.Length && indexed2DValue.Y < SourcesList[indexed2DValue.X].Sources.Length)
				{
					return SourcesList[indexed2DValue.X].Sources[indexed2DValue.Y];
				}
			}

			return null;
		}
	}

	[System.Serializable]
	public class MeshMaterialSourceList
	{
		public MeshMaterialInfo[] Sources;
	}
}
