/*
 * Provides equality comparers for two enums that test value equality and hash by the enum's
 * integer value.
 */
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;

using Pepe.Core.Lib.PepePlatform.Services.GameItem;


#pragma warning disable 1591

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem
{
    /// <summary>
    /// Can be passed to dictionaries or sets keyed by GameItemType.
    /// </summary>
    public class GameItemTypeComparer : IEqualityComparer<GameItemType>
    {
        public bool Equals(GameItemType x, GameItemType y)
        {
            return x == y;
        }


        public int GetHashCode(GameItemType obj)
        {
            // Equal values map to the same integer, so the hash agrees with Equals.
            return (int) obj;
        }
    }

    /// <summary>
    /// Works the same way for EAssetType.
    /// </summary>
    public class AssetTypeComparer : IEqualityComparer<EAssetType>
    {
        public bool Equals(EAssetType x, EAssetType y)
        {
            return x == y;
        }


        public int GetHashCode(EAssetType obj)
        {
            return (int) obj;
        }
    }
}
