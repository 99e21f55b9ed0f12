/*
 * Editor-creatable asset that pairs a Unity object with a character name, showing AssetName
 * read-only in the inspector.
 */
using Branevia.Attributes;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.Common
{
    [CreateAssetMenu(menuName = "Asset Mapping file")]
    public class AssetMapping : ScriptableObject
    {
        public Object Asset;
        public string CharacterName;

        [ReadOnly] 
        public string AssetName;
    }
}
