/*
 * Wraps a transport gacha wedge as an asset map built by GameItemUtilities and a wedge type cast
 * directly from the transport value.
 */
using System.Collections.Generic;
using Pepe.Client.Services.Transport.Data.Game.Item.Gacha;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    public class GIGachaWedge
    {
        public GIGachaWedge(TGachaWedge obj)
        {
            AssetsMap = GameItemUtilities.CreateAssetMap(obj.AssetsMap);
            Type = (EGachaWedgeType)obj.Type;
        }

        public Dictionary<EAssetType, string> AssetsMap;
        public EGachaWedgeType Type;
    }
}
