/*
 * Region game item carrying a default gacha reference and localization keys from its transport
 * record, plus display fields for a color and mesh materials. The parameterless constructor gives
 * a blank region with empty id and name, level -1 and no assets, which Copy can fill from another
 * region. GetLocalizationKey returns an empty string without a map and null for a missing key.
 */
using System;
using System.Collections.Generic;

using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM.Bindings;
using Pepe.Client.Services.Transport.Data.Game.Item.Region;

using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    [Serializable]
    public class GIRegion : GIBaseItem, ILocalizableItem
    {
        /// <summary>
        /// These four public display fields are set from outside: neither constructor nor Copy
        /// assigns them, so copying a region leaves them as they were.
        /// </summary>
        public Color                    RegionColor;
        public MeshMaterialInfo         IconMeshMaterialInfo;
        public MeshMaterialInfo         TazoMeshMaterialInfo;
        public MeshMaterialInfo         BaseMeshMaterialInfo;
        public string                   DefaultGachaReference { get; private set; }
        private Dictionary<string, string> _localizationMap;

        public GIRegion() : base(String.Empty, String.Empty, -1, null) { }

        public GIRegion(TRegion obj) : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap)
        {
            DefaultGachaReference    = obj.DefaultGachaReference;
            _localizationMap         = obj.LocalizationKeysMap;
        }

        public override GameItemType Type
        {
            get { return GameItemType.Region; }
        }

        public override void Copy(GIModel newItem)
        {
            GIRegion item = newItem as GIRegion;

            if (item == null)
            {
                return;
            }
            DefaultGachaReference  = item.DefaultGachaReference;
            _localizationMap       = item._localizationMap;

            base.Copy(item);
        }

        public string GetLocalizationKey(string keyType)
        {
            if (_localizationMap == null)
            {
                return string.Empty;
            }
            string localizedText;
            _localizationMap.TryGetValue(keyType, out localizedText);
            return localizedText;
        }
    }
}
