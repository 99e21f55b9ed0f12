using Branevia.Pepe.Business.Gameplay.Prank.Setup;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.AnimationToolNew.Model
{
    /// <summary>
    /// The asset that holds a character's battle animation data.
    /// </summary>
    public class CharacterImplScriptableObject : ScriptableObject
    {
        public CharacterImpl Character;
    }
}
