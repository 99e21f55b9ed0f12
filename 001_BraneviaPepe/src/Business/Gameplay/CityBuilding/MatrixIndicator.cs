/*
 * Draws a grid of cell states as a flat coloured mesh and places four arrow objects around its
 * edges. Start creates the mesh that Set later refills, so Set relies on Start having run first.
 * Set passes the grid to MatrixGenerator, which colours each cell with the enabled or disabled
 * colour. Fill moves the arrows to match a grid size, and ShowArrows toggles all of them at once.
 */
using Branevia.Pepe.Business.Gameplay.CityBuilding.Entities;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    [RequireComponent(typeof(MeshRenderer))]
    [RequireComponent(typeof(MeshFilter))]
    public class MatrixIndicator : MonoBehaviour
    {
        [SerializeField]
        GameObject[] _arrows;

        [SerializeField]
        private Color _colorEnabled;
        [SerializeField]
        private Color _colorDisabled;

        /// <summary>
        /// Created in Start and reused by every Set call.
        /// </summary>
        Mesh _mesh;

        MeshFilter _filter;

        public void Start()
        {
            _filter = GetComponent<MeshFilter>();
            _mesh = new Mesh
            {
                name = "MatrixIndicator"
            };
            _filter.mesh = _mesh;
        }

        public void ShowArrows(bool pEnabled)
        {
            for (int i = 0; i < _arrows.Length; i++)
            {
                _arrows[i].SetActive(pEnabled);
            }
        }

        public void Set(CellState[,] matrixIndicator)
        {
            MeshData pMeshData;
            MatrixGenerator.CreateMatrix(matrixIndicator, out pMeshData, _colorEnabled, _colorDisabled, 1f, 0, false);
            // Clearing first drops the old vertex and triangle data, so the new grid can have a
            // different cell count than the last one.
            _mesh.Clear();
            _mesh.vertices = pMeshData.Vertices;
            _mesh.uv = pMeshData.Uv;
            _mesh.normals = pMeshData.Normals;
            _mesh.triangles = pMeshData.Triangles;
            _mesh.colors = pMeshData.Colors;
        }

        public void Fill(int pCountX, int pCountY)
        {
            float centerX = pCountX * 1f/2;
            float centerY = pCountY * 1f/2;

            float deltaX = pCountX ;
            float deltaY = pCountY ;

            // Indices 0 to 3 are placed past the far Z edge, before the near Z edge, left of X
            // zero and right of the far X edge, so at least four arrows must be assigned. For
            // example, Fill(4, 6) gives centre (2, 3) and puts arrow 0 at (2, 0, 6.1).
            _arrows[0].transform.localPosition = new Vector3(centerX, 0f, 0.1f+deltaY);
            _arrows[1].transform.localPosition = new Vector3(centerX, 0f, -0.1f);
            _arrows[2].transform.localPosition = new Vector3(-0.1f, 0f, centerY);
            _arrows[3].transform.localPosition = new Vector3(0.1f+deltaX, 0f, centerY);
        }
    }
}
