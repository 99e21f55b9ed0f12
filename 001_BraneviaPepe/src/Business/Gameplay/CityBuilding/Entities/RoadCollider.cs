/*
 * Describes a road collider as a center point and radius, serializable by Unity.
 */
using System;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding.Entities
{
    [Serializable]
    public struct RoadCollider
    {
        public Vector3 Center;
        public float   Radius;
    }
}
