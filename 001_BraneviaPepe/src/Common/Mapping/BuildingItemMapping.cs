using System;

namespace Branevia.Pepe.Common.Mapping
{
    /// <summary>
    /// The game item a building asset stands for, as set on the asset list (BuildingAsset.ItemMapping).
    /// </summary>
    [Serializable]
    public class BuildingItemMapping
    {
    }
}
