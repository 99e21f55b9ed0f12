/*
 * Grid of cell states used for city placement. The serialized _matrix lists buildable coordinates.
 * Awake starts a worker thread running RebuildMatrix, which sizes a 2D array to their bounding box
 * and marks each one Open; Start joins that thread. Initialize resets the grid and closes every
 * building footprint through MarkMatrix, and CanPlace and ValidPosition query the result.
 * Coordinate helpers convert between world positions and cells through the static
 * MatrixOrientation set in Awake, which Building also reads.
 */
using System.Collections.Generic;
using System.Threading;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Entities;
using Branevia.Pepe.Common.Mapping;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    public class MatrixBase : MonoBehaviour
    {
        #region variables
        [Header("Global Configuration")]

        public const int MaxX = 800;
        public const int MaxZ = 800;

        /// <summary>
        /// Size of one cell in grid-local units; the conversions below divide and multiply by it.
        /// </summary>
        public const float CellSize = 1f;
        public const float InnerSize = 0f;

        public Color ColorDefault;
        public Color ColorBlocked;

        /// <summary>
        /// Worker thread running RebuildMatrix; Start joins and clears it.
        /// </summary>
        private Thread _myThread;
        [SerializeField]
        private MatrixCoord[] _matrix;
        /// <summary>
        /// Dense grid over the bounding box of _matrix, indexed [x - _cellBaseX, y - _cellBaseY].
        /// Cells not listed stay at default(CellState).
        /// </summary>
        private CellState[,] _cell;
        private int _cellBaseX;
        private int _cellBaseY;
        /// <summary>
        /// Static, so it holds the transform of whichever MatrixBase ran Awake last; the static
        /// GetCell and Building read it.
        /// </summary>
        public static Transform MatrixOrientation {get; set;}
        public static Quaternion MatrixRotation{get; set;}
        private Mesh _mesh;
        private MeshFilter _filter;
        private MeshRenderer _renderer;
        private XZPolygon[] _polygonColliders;
        public bool MatrixVisibility
        {
            get {
                return _renderer.enabled;
            }

            set {
                _renderer.enabled = value;
            }
        }
        #endregion

        #region internal

        // =============================================================
        private bool IsValidCell(int x, int y)
        {
            // Bounds check in absolute coordinates against the offset array; a base of (5,5) with
            // length 10 accepts x from 5 to 14.
            return x >= _cellBaseX && x - _cellBaseX < _cell.GetLength(0) && y >= _cellBaseY && y - _cellBaseY < _cell.GetLength(1);
        }
        // =============================================================
        private CellState GetCell(int x, int y)
        {
            if (!IsValidCell(x, y))
            {
                // Out-of-grid cells read as Closed, so every query treats them as blocked.
                return CellState.Closed;
            }
            return _cell[x - _cellBaseX, y - _cellBaseY];
        }
        // =============================================================
        private void SetCell(int x, int y, CellState state)
        {
            if (!IsValidCell(x, y))
            {
                // Writes outside the grid are dropped silently.
                return;
            }
            _cell[x - _cellBaseX, y - _cellBaseY] = state;

        }
        #endregion

        #region unity
        public void Awake()
        {
            _renderer = GetComponent<MeshRenderer>() as MeshRenderer;
            _filter = GetComponent<MeshFilter>() as MeshFilter;
            _mesh = new Mesh { name = "MatrixBase" };
            _filter.mesh = _mesh;
            MatrixVisibility = false;
            MatrixOrientation = transform;
            MatrixRotation = transform.rotation;
            // RebuildMatrix touches only _matrix, _cell and Mathf, so it can run off the main
            // thread.
            _myThread = new Thread(RebuildMatrix);
            _myThread.Start();
        }

        // main thread
        private void Start()
        {
            // Blocks the main thread until _cell has been built.
            _myThread.Join();
            _myThread = null;
        }
        #endregion

        public void RebuildMatrix()
        {
            var sizeX = 0;
            var sizeY = 0;

            // The base starts high so the first coordinate lowers it; sizeX and sizeY track the
            // largest coordinates, not sizes.
            _cellBaseX = _cellBaseY = 99999;

            for (var i = 0; i < _matrix.Length; i++)
            {
                var x = _matrix[i].X;
                var y = _matrix[i].Z;

                _cellBaseX = Mathf.Min(_cellBaseX, x);
                _cellBaseY = Mathf.Min(_cellBaseY, y);

                sizeX = Mathf.Max(sizeX, x);
                sizeY = Mathf.Max(sizeY, y);
            }

            // Coordinates with X from 3 to 7 give base 3 and sizeX 7, so that dimension has length
            // 7 - 3 + 1 = 5.
            _cell = new CellState[sizeX - _cellBaseX + 1, sizeY - _cellBaseY + 1];
            for (var i = 0; i < _matrix.Length; i++)
            {
                SetCell(_matrix[i].X, _matrix[i].Z, CellState.Open);
            }
        }
        /// <summary>
        /// Initialize the specified buildings.
        /// </summary>
        ///
        public void Initialize(List<Entities.Building> buildings)
        {
            if (_cell == null || buildings == null)
            {
                return;
            }

            // Resets every cell to its base state (listed cells Open, others default), then marks
            // every building again.
            for (var x = _cell.GetLength(0); x-- > 0;)
            {
                for (var y = _cell.GetLength(1); y-- > 0;)
                {
                    _cell[x, y] = default(CellState);
                }
            }
            // Restores the base layout before buildings are applied again, so stale closures from
            // removed buildings disappear.
            for (var i = 0; i < _matrix.Length; i++)
            {
                SetCell(_matrix[i].X, _matrix[i].Z, CellState.Open);
            }

            for (var i = 0; i < buildings.Count; i++)
            {
                MarkMatrix(buildings[i], true);
            }
        }

        /// <summary>
        /// Marks the cells covered by the specified building as closed or open.
        /// </summary>
        /// <param name="building">Building.</param>
        /// <param name="tryClose">If true, closes the cells; otherwise opens them.</param>
        public void MarkMatrix(Entities.Building building, bool tryClose)
        {
            for (var x = 0; x < building.Collision.Width; x++)
            {
                var xpos = building.Collision.Cell.X + x;
                for (var y = 0; y < building.Collision.Height; y++)
                {
                    var ypos = building.Collision.Cell.Z + y;
                    // Skips coordinates of 0 or below and coordinates at or beyond the limits.
                    // Closing skips cells that are already Closed; opening only changes Closed cells.
                    if (xpos < MaxX && xpos > 0 && ypos < MaxZ && ypos > 0 && (tryClose ? GetCell(xpos, ypos) != CellState.Closed : GetCell(xpos, ypos) == CellState.Closed))
                    {
                        SetCell(xpos, ypos, tryClose ? CellState.Closed : CellState.Open);
                    }
                }
            }
        }

        // =============================================================
        public Vector3 GetMatrixPosition(Vector3 pPosition)
        {
            // Snaps to the lower corner of the containing cell: local x 2.7 floors to 2, and -0.3
            // floors to -1.
            var Compare = MatrixOrientation.InverseTransformPoint(pPosition);
            Compare = new Vector3(Mathf.FloorToInt(Compare.x / CellSize) * CellSize, 0, Mathf.FloorToInt(Compare.z / CellSize) * CellSize);

            return MatrixOrientation.TransformPoint(Compare);
        }
        // =============================================================
        public Vector3 GetMatrixPosition(Vector3 pPosition, out Coord pCell)
        {
            var Compare = MatrixOrientation.InverseTransformPoint(pPosition);
            // Uses the same floor snapping and also returns the cell index.
            pCell.X = Mathf.FloorToInt(Compare.x / CellSize);
            pCell.Z = Mathf.FloorToInt(Compare.z / CellSize);

            return MatrixOrientation.TransformPoint(new Vector3(pCell.X * CellSize, 0, pCell.Z * CellSize));
        }
        public Vector3 GetMatrixCellPosition(Coord pCell)
        {
            // Maps a cell index to the world position of its lower corner, at grid-local y 0.
            return MatrixOrientation.TransformPoint(new Vector3(pCell.X * CellSize, 0, pCell.Z * CellSize));
        }
        public Vector3 GetMatrixVector(Vector3 localVector)
        {
            // Scales local x and z by CellSize and transforms the result into a world direction; y
            // is dropped.
            return MatrixOrientation.TransformVector(new Vector3(localVector.x * CellSize, 0, localVector.z * CellSize));
        }
        /// <summary>
        /// An offset such as (1.5, 0, 1) from RegionDefinitions gives the middle of a 3×2
        /// footprint.
        /// </summary>
        public Vector3 GetMatrixCellCenter(Coord pCell , Vector3 offset)
        {
            return GetMatrixCellPosition(pCell) + GetMatrixVector(offset);
        }

        // =============================================================
        public void GetCellPosition(Vector3 pPosition, out Coord pCell)
        {
            // Rounds to the nearest cell rather than flooring, so local x 2.6 gives cell 3 here
            // but 2 in GetMatrixPosition.
            var Compare = MatrixOrientation.InverseTransformPoint(pPosition);
            pCell.X = Mathf.RoundToInt(Compare.x / CellSize);
            pCell.Z = Mathf.RoundToInt(Compare.z / CellSize);
        }
        // =============================================================
        public static Coord GetCell(Vector3 position)
        {
            var Compare = MatrixOrientation.InverseTransformPoint(position) / CellSize;
            var Cell = new Coord();

            Cell.X = Mathf.RoundToInt(Compare.x);
            Cell.Z = Mathf.RoundToInt(Compare.z);

            return Cell;
        }
        // =============================================================
        public bool CanPlace(int x, int z, int rows, int cols)
        {
            // cols extends along x and rows along z, over half-open ranges, so x 4 with cols 2
            // checks X 4 and 5. Any cell that is not Open, including one off the grid, fails the
            // check.
            var lastX=x+cols;
            var lastZ=z+rows;
            for (var i = x; i < lastX; i++)
            {
                for (var j = z; j < lastZ; j++)
                {
                    if (GetCell(i, j) != CellState.Open)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        // =============================================================
        public bool ValidPosition(BuildingCollider collider, out CellState[,] collisionMatrix)
        {
            var valid = true;
            // Each cell of the footprint gets a result, even after valid turns false, so callers
            // can see every blocking cell.
            collisionMatrix = new CellState[collider.Width, collider.Height];
            for (var x = 0; x < collider.Width; x++)
            {
                var xpos = collider.Cell.X + x;
                for (var y = 0; y < collider.Height; y++)
                {
                    var ypos = collider.Cell.Z + y;
                    // Unlike MarkMatrix, there is no lower bound of 0 here; coordinates below the
                    // grid base read Closed through GetCell.
                    if (xpos < MaxX && ypos < MaxZ && GetCell(xpos, ypos) == CellState.Open)
                    {
                        collisionMatrix[x, y] = CellState.Open;
                    }
                    else
                    {
                        collisionMatrix[x, y] = CellState.Closed;
                        valid = false;
                    }
                }
            }

            return valid;
        }
    }
}
