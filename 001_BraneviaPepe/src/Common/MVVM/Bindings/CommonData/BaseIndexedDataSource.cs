/*
 * Base asset class that maps an arbitrary key object to a typed result through GetData.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings.CommonData
{
    public abstract class BaseIndexedDataSource<T> : ScriptableObject
    {
        public abstract T GetData(object obj);
    }
}
