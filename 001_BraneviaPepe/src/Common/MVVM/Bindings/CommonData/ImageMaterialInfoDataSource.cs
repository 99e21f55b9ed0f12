/*
 * Base type for indexed data sources that return ImageMaterialInfo entries.
 */
namespace Branevia.Pepe.Common.MVVM.Bindings.CommonData
{
	public abstract class ImageMaterialInfoDataSource : BaseIndexedDataSource<ImageMaterialInfo>
	{
	}
}
