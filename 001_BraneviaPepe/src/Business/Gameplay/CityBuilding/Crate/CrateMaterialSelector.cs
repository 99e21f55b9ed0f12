/*
 * Switches a list of mesh renderers between a normal and a stolen material for a crate.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding.Crate
{
    public class CrateMaterialSelector : MonoBehaviour
    {
        [SerializeField, UsedImplicitly] private Material               _normal;
        [SerializeField, UsedImplicitly] private Material               _stolen;
        [SerializeField, UsedImplicitly] private List< MeshRenderer >   _targets;

        public void StolenCrate()
        {
            SetMeshMaterial( _stolen );
        }

        public void NormalCrate()
        {
            SetMeshMaterial( _normal );
        }

        private void SetMeshMaterial( Material mat )
        {
            // Does nothing when the chosen material is unassigned or no targets are set; otherwise
            // every listed renderer gets the material.
            if ( mat != null && _targets != null && _targets.Count > 0 ) for ( var i = 0; i < _targets.Count; i++ ) _targets[i].material = mat;
        }
    }
}
