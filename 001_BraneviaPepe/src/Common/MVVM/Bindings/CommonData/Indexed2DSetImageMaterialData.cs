/*
 * Looks up an ImageMaterialInfo in a list of lists. An int reads entry i of the first list only,
 * and an Indexed2DValue reads entry Y of list X. Any other index type, a null index or an int
 * outside the first list returns null.
 */
namespace Branevia.Pepe.Common.MVVM.Bindings.CommonData
{
	public class Indexed2DSetImageMaterialData : ImageMaterialInfoDataSource
	{
		public ImageMaterialSourceList[] SourcesList;

		public override ImageMaterialInfo GetData(object indexObject)
		{
			if (indexObject is int)
			{
				int i = (int) indexObject;
				if (SourcesList != null && SourcesList.Length > 0 && i < SourcesList[0].Sources.Length && i > -1)
				{
					return SourcesList[0].Sources[i];
				}
			}
			else if (indexObject is Indexed2DValue)
			{
				var indexed2DValue = (Indexed2DValue) indexObject;
				if (SourcesList != null && indexed2DValue.X < SourcesList.Length && indexed2DValue.Y < SourcesList[indexed2DValue.X].Sources.Length)
				{
					return SourcesList[indexed2DValue.X].Sources[indexed2DValue.Y];
				}
			}

			return null;
		}
	}


	[System.Serializable]
	public class ImageMaterialSourceList
	{
		public ImageMaterialInfo[] Sources;
	}
}
