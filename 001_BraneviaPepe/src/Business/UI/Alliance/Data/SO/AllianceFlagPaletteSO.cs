/*
 * Scriptable asset for one alliance flag palette, created from the Alliance/FlagPalette menu; its
 * id and default flag are auto-properties, which Unity does not save with the asset.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Alliance.Data.SO
{
    [CreateAssetMenu(fileName = "FlagPalette", menuName = "Alliance/FlagPalette")]
    public class AllianceFlagPaletteSO : ScriptableObject
    {
        public bool IsDefaultPalette { get; set; }
        public string PaletteAssetId { get; set; }

        public Texture2D RampRTexture;
        public Texture2D RampGTexture;
        public Texture2D RampBTexture;
        public Texture2D PaletteButtonTexture;
        public Color[] Colors;
    }
}
