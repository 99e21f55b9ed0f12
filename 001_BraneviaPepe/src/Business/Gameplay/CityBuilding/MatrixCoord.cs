/*
 * Serializable grid coordinate with a cell state, the entry type of MatrixBase's serialized matrix
 * list.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    [System.Serializable]
    public struct MatrixCoord
    {
        public int X;
        public int Z;
        public CellState State;
        //CONTRUCTOR
        public MatrixCoord(int X, int Z, CellState State)
        {
            this.X = X;
            this.Z = Z;
            this.State = State;
        }
    }
}
