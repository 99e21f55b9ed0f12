/*
 * Plain data holder that pairs a flag texture with its asset id and a default-flag marker.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Alliance.Data
{
    public class AllianceFlagSource
    {
        public Texture2D FlagSourceTexture2D;
        public string FlagSourceAssetId;
        public bool IsDefaultFlag;
    }
}
