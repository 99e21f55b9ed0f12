/*
 * Plain containers for raw mesh arrays, optionally paired with a material and a submesh slot.
 */
using System;

using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding.Entities
{
    /// <summary>
    /// Small container for mesh. Contains all data to create a Mesh. 
    /// </summary>
    public class MeshData
    {
        public Vector3[] Vertices;
        public Vector3[] Normals;
        public Vector2[] Uv;
        public Color[] Colors;
        public Int32[] Triangles;
        /// <summary>
        /// Arrays start empty rather than null, so ToString and Length reads work before any data
        /// is assigned.
        /// </summary>
        public MeshData()
        {
            Vertices = new Vector3[0];
            Normals = new Vector3[0];
            Uv = new Vector2[0];
            Triangles = new Int32[0];
            Colors = new Color[0];
        }
        public override string ToString()
        {
            return "MeshData: Vertex(" + Vertices.Length + ") Normals(" + Normals.Length + ") Uv(" + Uv.Length + ") Colors(" + Colors.Length + ") Triangles(" + Triangles.Length + ")";
        }
    }

    [Serializable]
    public class MeshMaterialData : MeshData
    {
        public Material Material;
        public int SubMeshIndex;

        /// <summary>
        /// SubMeshIndex starts at -1, below any valid submesh index, and Material starts unset.
        /// </summary>
        public MeshMaterialData():base()
        {
            Material = null;
            SubMeshIndex = -1;
        }
    }
}
