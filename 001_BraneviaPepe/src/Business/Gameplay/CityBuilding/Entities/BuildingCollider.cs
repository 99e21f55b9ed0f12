/*
 * Rectangular grid footprint anchored at its lowest cell, with point and rectangle overlap tests.
 */
using System;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding.Entities
{
    [Serializable]
    public struct BuildingCollider
    {
        public BuildingCollider(Coord pCell, int pWidth, int pHeight)
        {
            Cell = pCell;
            Width = pWidth;
            Height = pHeight;
        }

        public Coord Cell;
        public int Width;
        public int Height;

        public int X { get { return Cell.X; } }
        public int Z { get { return Cell.Z; } }

        /// <summary>
        /// Half-open test, so a cell at Cell.X + Width lies outside.
        /// </summary>
        public bool IsColliding(Coord pColl)
        {
            return (pColl.X >= Cell.X && pColl.X < Cell.X + Width && pColl.Z >= Cell.Z && pColl.Z < Cell.Z + Height);
        }
                
        /// <summary>
        /// Two spans [pos, pos+size) are apart when one starts at or after the other ends; touching
        /// spans such as 0+3 and 3+2 count as separate.
        /// </summary>
        private bool IsSeparate(int pos1, int size1, int pos2, int size2)
        {
            int start1 = pos1;
            int end1 = pos1 + size1;
            int start2 = pos2;
            int end2 = pos2 + size2;
            return (start2 >= end1) || (start1 >= end2);
        }

        /// <summary>
        /// Rectangles overlap only when their spans overlap on both the X and Z axes.
        /// </summary>
        public bool IsColliding(BuildingCollider other)
        {
            return !IsSeparate(X, Width, other.X, other.Width) && !IsSeparate(Z, Height, other.Z, other.Height);
        }
    }
}
