using System;

namespace Branevia.Pepe.Common.Mapping
{
    /// <summary>
    /// The game item that a building asset of the city stands for, as the asset list sets it in
    /// the editor.
    /// </summary>
    [Serializable]
    public class BuildingItemMapping
    {
    }
}
