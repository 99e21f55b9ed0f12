/*
 * Combinable bits for mesh, material and texture, so Mesh | Texture is 5.
 */
using System;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
    [Flags]
    public enum EIndexedSetMeshMaterialFlag
    {
        Mesh = 1 << 0,
        Material = 1 << 1,
        Texture = 1 << 2
    }
}
