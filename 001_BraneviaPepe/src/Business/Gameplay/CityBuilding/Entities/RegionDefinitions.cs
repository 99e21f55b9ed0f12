/*
 * Component on a building prefab giving its footprint size in cells and a notification anchor.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding.Entities
{
    public class RegionDefinitions : MonoBehaviour
    {
        public bool Visible = false;
        public int CollisionWidth;
        public int CollisionHeight;
        public Transform NotificationOffset;
        public Vector3 Offset
        {
            // Half of the footprint: a 3×2 footprint gives (1.5, 0, 1).
            get { return new Vector3(CollisionWidth, 0, CollisionHeight)/2; }
        }
    }
}
