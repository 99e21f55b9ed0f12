/*
 * Resolves an Indexed2DValue key to a mesh: X picks a mesh group and a 1-based Y picks a mesh
 * within it. Other keys and an X beyond the groups give null.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings.CommonData
{
    public class IndexedEvoMeshDataSource : EvoMeshInfoDataSource
    {
        public EvoMeshInfo[] EvoMeshData;

        public override Mesh GetData(object obj)
        {
            if (obj is Indexed2DValue)
            {
                var value = (Indexed2DValue)obj;
                if (EvoMeshData != null && value.X < EvoMeshData.Length)
                {
                    // Y is 1-based and wraps around. With four meshes, Y 1 gives index 0, Y 6
                    // gives 5 % 4 = 1, and Y 0 or less gives 0.
                    value.Y = Mathf.Max(0, value.Y - 1);
                    if (value.Y >= EvoMeshData[value.X].Meshes.Length)
                    {
                        value.Y = value.Y % EvoMeshData[value.X].Meshes.Length;
                    }
                    if (value.Y < EvoMeshData[value.X].Meshes.Length)
                    {
                        return EvoMeshData[value.X].Meshes[value.Y];
                    }
                }
            }

            return null;
        }
    }

    [System.Serializable]
    public class EvoMeshInfo
    {
        public Mesh[] Meshes;
    }
}
