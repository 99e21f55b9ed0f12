using System;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.Prank.Data
{
    /// <summary>
    /// One region: its id, name, city and prank scenes, and its bank's place in the city.
    /// </summary>
    [Serializable]
    public class RegionConfig
    {
        public string RegionHash;
        public string RegionName;
        public string CitySceneName;
        public string PrankSceneName;
        public Vector3 BankPosition;
    }
}
