/*
 * Asset holding the list of building prefab and item-mapping records.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding.Entities
{
    public class BuildingAssetMapping : ScriptableObject
    {
        public List<BuildingAsset> Buildings;
    }
}
