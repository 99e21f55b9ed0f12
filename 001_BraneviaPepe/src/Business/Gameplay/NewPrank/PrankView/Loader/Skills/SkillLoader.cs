/*
 * Builds SkillData for a character's skill by loading the character asset first and only then the
 * skill asset. The result holds the skill's non-null control clips followed by padding clips, and
 * the skill's prop ids. It also holds the character's prop swaps, limited to props the skill uses.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Data;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.ToolImplLoader;
using Branevia.Pepe.Business.Gameplay.Prank.Setup;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Skills
{
    public class SkillLoader
    {
        readonly ToolDataLoader _toolDataLoader;
        /// <summary>
        /// Three references to the Empty clip, or an empty list when that resource is missing, in
        /// which case no padding is added.
        /// </summary>
        readonly List<AnimationClip> _emptyClips;

        public SkillLoader(ToolDataLoader toolDataLoader)
        {
            _toolDataLoader = toolDataLoader;
            var emptyAnimation = Resources.Load<AnimationClip>("prank/animation_sequencer/Empty");
            _emptyClips = emptyAnimation == null
                ? new List<AnimationClip>()
                : new List<AnimationClip> { emptyAnimation, emptyAnimation, emptyAnimation };
        }

        public void LoadSkillData(string characterName, string skillId, Action<SkillData> callback)
        {
            _toolDataLoader.LoadCharacterImpl(characterName, character => OnCharacterLoaded(skillId, callback, character));
        }

        void OnCharacterLoaded(string skillId, Action<SkillData> callback, CharacterImpl character)
        {
            _toolDataLoader.LoadSkill(skillId, skillImpl => OnSkillLoaded(skillId, skillImpl, character, callback));
        }

        void OnSkillLoaded(string skillId, global::Branevia.Pepe.Business.Gameplay.NewPrank.AnimationToolNew.Model.SkillImplNew skill, CharacterImpl character, Action<SkillData> callback)
        {
            //Add the skill's control clips
            var controlClips = new List<AnimationClip>();
            var clipCount = skill.ControlClips.Count;
            for (var i = 0; i < clipCount; i++)
            {
                if (skill.ControlClips[i] == null) { continue; }

                controlClips.Add(skill.ControlClips[i]);
            }

            // Example: control clips [a, null, b] become [a, b, Empty, Empty, Empty].
            controlClips.AddRange(_emptyClips);

            //Add the skill's props
            var props = new List<string>();
            props.AddRange(skill.Props);

            //Validate and add the skill's prop overrides
            var propOverrides = new Dictionary<string, string>();
            for (var i = 0; i < character.PropOverride.Count; i++)
            {
                var propOverride = character.PropOverride[i];
                // Swaps for props this skill does not use are dropped.
                if (!props.Contains(propOverride.PropId)) { continue; }

                // Dictionary.Add throws if the character lists two swaps for the same prop id
                // among the skill's props.
                propOverrides.Add(propOverride.PropId, propOverride.NewPropId);
            }

            //NOTE: Currently, the reaction states are not used by the sequencer in runtime, so they are omitted
            callback(new SkillData(skillId, skill.name, controlClips, props, propOverrides, new List<global::Branevia.Pepe.Business.Gameplay.NewPrank.AnimationTool.SkillSetup.ReactionStatePair>(), new List<global::Branevia.Pepe.Business.Gameplay.NewPrank.AnimationTool.SkillSetup.ReactionStatePair>()));
        }
    }
}
