/*
 * Serializable integer grid position on the X and Z axes with value semantics: ==, != and Equals
 * all compare both components, and GetHashCode mixes the same two fields, so coords that compare
 * equal also hash alike.
 */
using System;
using System.Text;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding.Entities
{
    [Serializable]
    public struct Coord
    {
        public static readonly Coord Zero = new Coord(0, 0);
        public int X;
        public int Z;

        public Coord(int x, int z)
        {
            X = x;
            Z = z;
        }

        public static bool operator == (Coord a, Coord b)
        {
            return a.X == b.X && a.Z == b.Z;
        }

        public static bool operator != (Coord a, Coord b)
        {
            return a.X != b.X || a.Z != b.Z;
        }

        public override string ToString()
        {
            // Produces text such as "Coord [X:1, Z:2]".
            return new StringBuilder("Coord ").Append("[").Append("X:").Append(X).Append(", ").Append("Z:").Append(Z).Append("]").ToString();
        }

        public override bool Equals(object obj)
        {
            if (obj is Coord)
            {
                Coord coordB = (Coord)obj;
                return coordB.X == X && coordB.Z == Z;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Multiplication binds tighter than XOR, so Coord(1, 2) hashes to 397 ^ 2 = 399.
            return X*397 ^ Z;
        }
    }
}
