using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.AnimationToolNew.Attributes
{
    /// <summary>
    /// Marks a field that holds a character's internal name.
    /// </summary>
    public class CharacterInternalNameAttribute : PropertyAttribute
    {
    }
}
