/*
 * ScriptableObject asset that holds a single ribbon Material reference.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CityBuilding
{
    public class RibbonMaterialHolder : ScriptableObject
    {
        public Material RibbonMaterial;
    }
}
