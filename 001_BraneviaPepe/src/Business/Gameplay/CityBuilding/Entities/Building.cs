/*
 * Runtime data for a placed building and the serialized asset records behind it. Building ties a
 * grid footprint (Collision) to the region grid through Manager and derives world positions from
 * that footprint. BuildingAsset and BuildingAssetInstance pair prefabs with item data, and the
 * instance caches the RegionDefinitions component it reads from its prefab.
 */
using System;
using Branevia.Pepe.Common.Mapping;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding.Entities
{
    using Inventory;

    [Serializable]
    public class Building
    {
        public GIBuilding GameItem;
        public RegionManager Manager;
        public UnityEngine.Transform Target;
        public UnityEngine.GameObject Meshdata;
        public BuildingCollider Collision;
        /// <summary>
        /// May be null after construction; PlayerItem fills it on first read.
        /// </summary>
        private PlayerItemBuilding _playerItem;

        public Building(PlayerItemBuilding playerItem)
        {
            _playerItem = playerItem;
        }

        /// <summary>
        /// Resolves the inventory facade through ServiceFactory and looks up GameItem.Id only while
        /// the cache is null, so GameItem must be set before the first read if the constructor got
        /// null. If the item is not a PlayerItemBuilding, the cast yields null and the lookup is
        /// retried on the next read.
        /// </summary>
        public PlayerItemBuilding PlayerItem
        {
            get
            {
                if (_playerItem == null)
                {
                    var inventoryFacade = ServiceFactory.Instance.Resolve<Core.PepePlatform.Facade.InventoryFacade>();
                    _playerItem = inventoryFacade.GetItem(GameItem.Id) as PlayerItemBuilding;
                }
                return _playerItem;
            }
        }

        /// <summary>
        /// Half-open footprint test: with Cell (10,4), Width 3 and Height 2, X 10–12 and Z 4–5 are
        /// inside, and X 13 is outside.
        /// </summary>
        public bool HasInside(Coord coord)
        {
            return (coord.X >= Collision.Cell.X && coord.Z >= Collision.Cell.Z 
                && coord.X < Collision.Cell.X + Collision.Width && coord.Z < Collision.Cell.Z + Collision.Height);
        }

        /// <summary>
        /// Anchor cell's world position plus half the footprint, rotated into world space by the
        /// grid transform; for Width 3 and Height 2 with CellSize 1, the local offset is (1.5, 0,
        /// 1).
        /// </summary>
        public UnityEngine.Vector3 Center
        {
            get
            {
                var Pos = Collision.Cell;
                return Manager.RegionMatrix.GetMatrixCellPosition(Pos) + MatrixBase.MatrixOrientation.TransformVector(new UnityEngine.Vector3(Collision.Width / 2.0f * MatrixBase.CellSize, 0, Collision.Height / 2.0f * MatrixBase.CellSize));  
            }
        }

        public UnityEngine.Vector3 Anchor
        {
        	get
            {
                return Manager.RegionMatrix.GetMatrixCellPosition(Collision.Cell);
            }
        }

        /// <summary>
        /// Half of the footprint's diagonal; for 3×2 in an unscaled grid it is sqrt(1.5² + 1²),
        /// about 1.80.
        /// </summary>
        public float Radius
        {
        	get
        	{
        		return (Center - Anchor).magnitude;
        	}
        }
    }

    [Serializable]
    public class BuildingAsset
    {
        public BuildingItemMapping ItemMapping;
        public UnityEngine.GameObject Building;
        public string AssetLocation;
        public string AssetBundle;
    }

    [Serializable]
    public class BuildingAssetInstance
    {
        public GIModel GameItem;
        public UnityEngine.GameObject Building;
        public bool IsPlaceholderBuilding;

        public RegionDefinitions Definitions
        {
            // GetComponent is called again on each read until it returns a component, which is
            // then reused.
            get { return _cachedDefinitions ?? (_cachedDefinitions = Building.GetComponent<RegionDefinitions>()); }
        }

        private RegionDefinitions _cachedDefinitions;
    }
}
