/*
 * Asset holding the item and gacha lists edited in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.Gacha.Setup
{
    public class GachaSetup : ScriptableObject
    {
        public List<ItemImpl> Items = new List<ItemImpl>();
        public List<GachaImpl> Gachas = new List<GachaImpl>();
    }

    [System.Serializable]
    public class ItemImpl
    {
        public string Id;
        public string Description;
        public string WedgeId;
    }

    [System.Serializable]
    public class GachaImpl
    {
        public string Name;
        /// <summary>
        /// GachaAssetsProvider uses CharacterGameItemId, ButtonImage and Gacha as cache keys and
        /// load paths for the character, the side-button sprite and the wheel prefab.
        /// </summary>
        public string CharacterGameItemId;
        public bool IsRegional = false;
        public string ButtonImage;
        public string Gacha;
        public short Weight;
        public string TitleKey;
        public string DescriptionKey;
        public string ShortDescriptionKey;
    }
}
