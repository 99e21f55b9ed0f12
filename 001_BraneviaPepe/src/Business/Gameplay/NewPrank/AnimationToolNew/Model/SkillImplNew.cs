using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.AnimationToolNew.Model
{
    /// <summary>
    /// A skill's animation asset: the clips that drive the sequence and the props it uses.
    /// </summary>
    public class SkillImplNew : ScriptableObject
    {
        public List<AnimationClip> ControlClips = new List<AnimationClip>();
        public List<string> Props = new List<string>();
    }
}
