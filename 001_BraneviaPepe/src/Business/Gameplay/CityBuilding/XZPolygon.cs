using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    public class XZPolygon : MonoBehaviour
    {
        public Vector3[] Points = new Vector3[0];
        
        public bool PointInsidePolygon(Vector3 pt)
        {
            // from Wikipedia
            // https://en.wikipedia.org/wiki/Point_in_polygon
            // The point is the 3D input. We ignore the y and use z as the second dimension.

            // Get the number of polygon points.
            int numPolyPoints = Points.Length;

            // vars
            int idx1 = numPolyPoints - 1;
            bool inPolygon = false;

            for (int idx = 0; idx < numPolyPoints; idx++)
            {
                // The polygon lies in the XZ plane; y of points and of pt is ignored.
                Vector3 poly1 = Points[idx];
                Vector3 poly2 = Points[idx1];
                // The half-open z test counts a vertex on the ray's level for only one of its
                // edges.
                if ((poly1.z < pt.z && poly2.z >= pt.z) || (poly2.z < pt.z && poly1.z >= pt.z))
                {
                    if (poly1.x <= pt.x || poly2.x <= pt.x)
                        inPolygon ^= (poly1.x + (pt.z - poly1.z)/(poly2.z - poly1.z)*(poly2.x - poly1.x)) < pt.x;
                }

                idx1 = idx;
            }

            return inPolygon;
        }
    }
}
