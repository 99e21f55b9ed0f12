using UnityEngine;

namespace Branevia.Pepe.UI.Textures.BattleModes
{
    /// <summary>
    /// The art of one campaign card, the model asset that its asset map names: background and cover
    /// textures, the cover's material and the ribbon stripe's.
    /// </summary>
    public class CampaignAssets : ScriptableObject
    {
        public Texture2D Background;
        public Texture2D Cover;
        public Material CoverMaterial;
        public Material StripeColor;
    }
}
