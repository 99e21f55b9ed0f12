/*
 * Serializable records that link a character id to a region, and to an animator override with an
 * optional prop prefab path.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.Gacha.Setup
{
    [System.Serializable]
    public class GachaCharacter
    {
        public string Name;
        public string RegionId;
        public string CharacterId;
    }

    [System.Serializable]
    public class GachaCharacterAnimation
    {
        public string Name;
        public string CharacterId;
        public AnimatorOverrideController Animation;
        public string PropPrefabPath;
    }
}
