/*
 * Extends the league badge palette binding so it also colors a ribbon material from the same
 * palette. After the base binding has handled the value, two configured palette indices are
 * written to the ribbon's _Color1 and _Color2; values that are not a LeaderboardPaletteSO stop
 * after the base call.
 */
using Branevia.Pepe.Business.UI.Leaderboards;
using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.Pepe.Misc;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
    public class PlayerProfileLeagueBadgePaletteBinding : LeaderboardLeagueBadgePaletteBinding
    {
        [SerializeField] private SetMeshMaterials _leagueRibbonMaterial;
        [SerializeField, UsedImplicitly] private int _ribbonColor1Index;
        [SerializeField, UsedImplicitly] private int _ribbonColor2Index;

        public PlayerProfileLeagueBadgePaletteBinding()
        {
        }

        protected override void SetValue(object val)
        {
            base.SetValue(val);
            var palette = val as LeaderboardPaletteSO;
            if (palette == null)
            {
                return;
            }
            var paletteColors = palette.color;
            // Each color is set only when its index lies within the palette. For example, with 3
            // colors and indices 0 and 4, only _Color1 changes.
            if (_ribbonColor1Index < paletteColors.Length)
            {
                _leagueRibbonMaterial.Material.SetColor("_Color1", paletteColors[_ribbonColor1Index]);
            }
            if (_ribbonColor2Index < paletteColors.Length)
            {
                _leagueRibbonMaterial.Material.SetColor("_Color2", paletteColors[_ribbonColor2Index]);
            }
        }
    }
}
