/*
 * Serializable data holder that pairs a region name and id with a Vector3 position.
 */
using System;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    [Serializable]
    public class BankPlacementInfoEntry
    {
        public string RegionName;
        public string RegionId;
        public Vector3 Position;
    }
}
