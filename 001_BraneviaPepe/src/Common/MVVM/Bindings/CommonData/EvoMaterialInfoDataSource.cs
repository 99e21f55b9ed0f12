/*
 * Abstract asset type for data sources that turn a key into EvoMaterialInfo.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings.CommonData
{
    public abstract class EvoMaterialInfoDataSource : BaseIndexedDataSource<EvoMaterialInfo>
    {
    }
}
