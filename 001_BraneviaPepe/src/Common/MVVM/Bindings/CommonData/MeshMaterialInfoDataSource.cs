/*
 * Base type for indexed data sources that return MeshMaterialInfo entries.
 */
namespace Branevia.Pepe.Common.MVVM.Bindings.CommonData
{
	public abstract class MeshMaterialInfoDataSource : BaseIndexedDataSource<MeshMaterialInfo>
	{
	}
}
