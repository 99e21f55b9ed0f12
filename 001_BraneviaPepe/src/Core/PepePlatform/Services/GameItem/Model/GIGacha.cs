/*
 * Turns a transport gacha into a game item. Its reward is resolved from a shared reward lookup,
 * and each wedge becomes a GachaWedge holding an asset map and a wedge type. Copy rebuilds the
 * wedge list in place to match another gacha, and GetLocalizationKey reads the stored key map.
 */
using System.Collections.Generic;
using Branevia.Pepe.Common.Localization;
using Pepe.Client.Services.Transport.Data.Game.Item.Gacha;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    public class GachaWedge
    {
        public readonly Dictionary<EAssetType, string> AssetsMap;

        public readonly EGachaWedgeType Type;

        public GachaWedge(TGachaWedge obj)
        {
            AssetsMap = GameItemUtilities.CreateAssetMap(obj.AssetsMap);

            // The transport type is cast straight to EGachaWedgeType, so both enums must keep the
            // same numeric values.
            Type = (EGachaWedgeType)obj.Type;
        }
    }

    /// <summary>
    /// item data model for gacha types
    /// </summary>
    [System.Serializable]
    public class GIGacha : GIBaseItem, ILocalizableItem
    {
        private Dictionary<string, string> _localizationMap;
        
        public GIGacha(Dictionary<string, GIReward> dataSource, TGacha obj)
        : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap)
        {
            // With no dataSource, or an unknown id, RewardReference stays null.
            if (dataSource != null)
            {
                if (dataSource.TryGetValue(obj.RewardReference, out GIReward r))
                {
                    RewardReference = r;
                }
            }

            RegionId = obj.RegionId;

            GachaWedges = new List<GachaWedge>(obj.GachaWedges.Count);
            
            for (int i = 0; i < obj.GachaWedges.Count; ++i)
            {
                GachaWedges.Add(new GachaWedge(obj.GachaWedges[i]));
            }

            // The check is a case-sensitive substring test, so a name containing "Tutorial" would
            // not match.
            IsTutorialGacha = obj.Name.Contains("tutorial");
            _localizationMap = obj.LocalizationKeysMap;
        }

        public override GameItemType Type
        {
            get { return GameItemType.Gacha; }
        }

        public List<GachaWedge> GachaWedges { get; private set; }

        public string RegionId { get; private set; }

        public GIReward RewardReference { get; private set; }
        
        public bool IsTutorialGacha { get; private set; }

        public override void Copy(GIModel newItem)
        {
            GIGacha item = newItem as GIGacha;

            if (item != null)
            {
                RewardReference = item.RewardReference;

                RegionId = item.RegionId;

                // Slots that both lists share are overwritten, and extra source wedges are
                // appended. For example, with 2 own wedges and 4 in the source, 2 are replaced and
                // 2 added.
                for (int i = 0; i < item.GachaWedges.Count; ++i)
                {
                    if (i < GachaWedges.Count)
                    {
                        GachaWedges[i] = item.GachaWedges[i];
                    }
                    else
                    {
                        GachaWedges.Add(item.GachaWedges[i]);
                    }
                }

                // This trims any leftover tail. With 5 own wedges and a source of 3,
                // RemoveRange(3, 2) drops the last two.
                if (GachaWedges.Count > item.GachaWedges.Count)
                {
                    GachaWedges.RemoveRange(item.GachaWedges.Count, GachaWedges.Count - item.GachaWedges.Count);
                }

                _localizationMap = item._localizationMap;
   
                base.Copy(item);
            }
        }
        
        public string GetLocalizationKey(string keyType)
        {
            if (_localizationMap == null)
            {
                return string.Empty;
            }

            // A missing key gives null, while a missing map gives string.Empty.
            _localizationMap.TryGetValue(keyType, out string keyValue);

            return keyValue;
        }
    }
}
