using System;
using System.Linq;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.Prank.Data
{
    /// <summary>
    /// The regions of the game world: the scenes each region is drawn in and where its bank stands.
    /// Loaded once from the resource data/RegionSetup.
    /// </summary>
    public class RegionSetup : ScriptableObject
    {
        public const string ResourcePath = "data/RegionSetup";

        public static RegionSetup Instance { get; private set; }

        public RegionConfig[] Regions = new RegionConfig[0];

        public static void Preload()
        {
            if (Instance == null)
            {
                Instance = Resources.Load<RegionSetup>(ResourcePath);
            }
        }

        /// <summary>
        /// The region at the index, or null when there is none.
        /// </summary>
        public RegionConfig GetRegion(int index)
        {
            return index >= 0 && index < Regions.Length ? Regions[index] : null;
        }

        /// <summary>
        /// The region with the given hash (the region's game item id), or null.
        /// </summary>
        public RegionConfig GetRegion(string regionHash)
        {
            return Regions.FirstOrDefault(r => r.RegionHash == regionHash);
        }

        public string[] GetRegionHashes()
        {
            return Regions.Select(r => r.RegionHash).ToArray();
        }

        public string[] GetRegionSceneNames()
        {
            return Regions.Select(r => r.CitySceneName).ToArray();
        }
    }
}
