using System;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen.Data
{
    /// <summary>
    /// The model file of each item of the home screen, loaded from data/ItemsFileScriptableObject.
    /// </summary>
    public class ItemsFileScriptableObject : ScriptableObject
    {
        [Serializable]
        public class ItemFile
        {
            public EHomeScreenItemType Type;
            public string AssetFile;
        }

        [SerializeField] private List<ItemFile> _items = new List<ItemFile>();

        /// <summary>
        /// The model file of the item type, or an empty path when it has none.
        /// </summary>
        public string GetAssetFile(EHomeScreenItemType type)
        {
            var item = _items.Find(i => i.Type == type);
            return item != null && item.AssetFile != null ? item.AssetFile : string.Empty;
        }
    }
}
