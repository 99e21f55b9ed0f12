/*
 * Holds a skill's id, name, control clips, prop ids and prop overrides. It also turns the attacker
 * and defender reaction lists into lookups from reaction to state name.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.AnimationTool.SkillSetup;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Reaction;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Data
{
    public class SkillData
    {
        public SkillData(string id, string name, List<AnimationClip> controlClips, List<string> props,
            IDictionary<string, string> overridedProps, List<ReactionStatePair> attackerReactions, List<ReactionStatePair> defenderReactions)
        {
            Id = id;
            Name = name;
            ControlClips = controlClips;
            Props = props;
            OverridedProps = overridedProps;

            // Both maps are always created, so an empty reaction list yields an empty map, never
            // null.
            AttackerReactions = new Dictionary<ESkillReaction,string>();
            DefenderReactions = new Dictionary<ESkillReaction,string>();

            for (int i = 0; i < attackerReactions.Count; i++)
            {
                // The indexer overwrites, so a reaction listed twice keeps its last state: [(Hit,
                // "a"), (Hit, "b")] maps Hit to "b".
                AttackerReactions[attackerReactions[i].Reaction] = attackerReactions[i].State;
            }
            for (int i = 0; i < defenderReactions.Count; i++)
            {
                DefenderReactions[defenderReactions[i].Reaction] = defenderReactions[i].State;
            }
        }

        public string Id { get; private set; }
        public string Name { get; private set; }
        public List<AnimationClip> ControlClips { get; private set; }
        public List<string> Props { get; private set; }
        public IDictionary<string, string> OverridedProps { get; private set; }

        public IDictionary<ESkillReaction, string> AttackerReactions { get; private set; }
        public IDictionary<ESkillReaction, string> DefenderReactions { get; private set; }
    }
}
