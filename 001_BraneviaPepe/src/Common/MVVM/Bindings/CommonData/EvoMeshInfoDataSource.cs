/*
 * Abstract asset type for data sources that turn a key into a Mesh.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings.CommonData
{
    public abstract class EvoMeshInfoDataSource : BaseIndexedDataSource<Mesh>
    {
    }
}
