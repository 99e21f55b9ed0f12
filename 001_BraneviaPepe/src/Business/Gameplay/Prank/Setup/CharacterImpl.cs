using System;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.Prank.Setup
{
    /// <summary>
    /// A character's battle animation data: the clips of its reaction and skill states, its skills,
    /// the props it swaps for others and the prop animations it plays instead of the prop's own.
    /// </summary>
    [Serializable]
    public class CharacterImpl
    {
        public List<NamedClips> ReactionStates = new List<NamedClips>();
        public List<NamedClips> SkillStates = new List<NamedClips>();
        public List<CharacterSkillImpl> PrankSkill = new List<CharacterSkillImpl>();
        public List<CharacterPropOverride> PropOverride = new List<CharacterPropOverride>();
        public List<PropAnimationOverride> PropAnimationOverrides = new List<PropAnimationOverride>();
    }

    /// <summary>
    /// The clips of one animation state, found by the state's name.
    /// </summary>
    [Serializable]
    public class NamedClips
    {
        public string Name;
        public List<AnimationClip> Clips = new List<AnimationClip>();
    }

    [Serializable]
    public class CharacterSkillImpl
    {
        public string SkillId;
    }

    /// <summary>
    /// The character uses the prop NewPropId wherever a skill names PropId.
    /// </summary>
    [Serializable]
    public class CharacterPropOverride
    {
        public string PropId;
        public string NewPropId;
    }

    /// <summary>
    /// The clips the character's prop PropId plays for the states named, in place of its own.
    /// </summary>
    [Serializable]
    public class PropAnimationOverride
    {
        public string PropId;
        public List<PropStateOverride> States = new List<PropStateOverride>();
    }

    [Serializable]
    public class PropStateOverride
    {
        public string StateId;
        public AnimationClip Clip;
    }
}
