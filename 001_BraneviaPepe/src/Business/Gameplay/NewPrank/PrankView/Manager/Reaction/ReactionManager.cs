/*
 * Decides which reaction animation the attacker and each defender play for the current skill, and
 * plays it. SetReactions fills a per-target map of ESkillReaction, either copied as given or
 * derived from effect outcomes. ExecuteAttackerReaction and ExecuteDefendersReactions look up the
 * animation name for each reaction in the current SkillInfo from the skill manager and play it
 * through the animation manager. Each character that actually starts an animation is recorded, so
 * HasReacted can report it. Both SetReactions overloads clear the previous reactions and the
 * executed list first.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Battle.Skills.Effect;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Reaction
{
    using Animation;
    using Character;
    using Skill;
    using StringComparer = System.StringComparer;

    public class ReactionManager : IReactionManager
    {
        private readonly IAnimationManager _animationManager;
        private readonly ISkillManager _skillManager;
        private readonly ICharacterManager _characterManager;

        /// <summary>
        /// Reaction per target id, with keys compared ignoring case.
        /// </summary>
        private readonly Dictionary<string, ESkillReaction> _targetsReactions;
        /// <summary>
        /// Ids of characters whose reaction animation was started since the last reset. The lookup
        /// is case-sensitive and the list can hold the same id more than once.
        /// </summary>
        private readonly List<string> _executingReaction;

        public ReactionManager(IAnimationManager animationManager, ISkillManager skillManager, ICharacterManager characterManager)
        {
            _animationManager = animationManager;
            _skillManager = skillManager;
            _characterManager = characterManager;

            _executingReaction = new List<string>();
            _targetsReactions = new Dictionary<string, ESkillReaction>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The attacker reacts with the strongest reaction among all targets: Critical beats Hit,
        /// and Hit beats Miss. Example: {A: Miss, B: Hit} gives Hit, and an empty map gives Miss.
        /// </summary>
        private ESkillReaction _attackerReaction
        {
            get
            {
                if (_targetsReactions.Values.Any(i => i == ESkillReaction.Critical))
                {
                    return ESkillReaction.Critical;
                }

                if (_targetsReactions.Values.Any(i => i == ESkillReaction.Hit))
                {
                    return ESkillReaction.Hit;
                }

                return ESkillReaction.Miss;
            }
        }

        /// <summary>
        /// True only when an animation was actually played for the id; a reaction with no animation
        /// name does not count.
        /// </summary>
        public bool HasReacted(string sceneObject)
        {
            return _executingReaction.Contains(sceneObject);
        }

        public void ResetReactions()
        {
            _executingReaction.Clear();
            _targetsReactions.Clear();
        }

        public void SetReactions(Dictionary<string, ESkillReaction> reactions)
        {
            ResetReactions();

            foreach (KeyValuePair<string, ESkillReaction> reaction in reactions)
            {
                // Assigning through the indexer means keys that differ only in case overwrite each
                // other instead of throwing.
                _targetsReactions[reaction.Key] = reaction.Value;
            }
        }

        public void SetReactions(IEnumerable<BaseEffectOutcome> outcomes)
        {
            ResetReactions();

            // Materialised once because the list is scanned again for every target below.
            List<BaseEffectOutcome> baseEffectOutcomes = outcomes.ToList();
            IEnumerable<string> targets = baseEffectOutcomes.Select(i => i.Target.UniqueId).Distinct();

            foreach (string target in targets)
            {
                // For each target, any critical DamageOutcome gives Critical. Otherwise any
                // outcome that is neither a MissOutcome nor a DodgeOutcome gives Hit, and Miss is
                // the fallback. Example: a target with one MissOutcome and one non-critical
                // DamageOutcome becomes Hit.
                if (baseEffectOutcomes.Any(i => i.Target.UniqueId == target && i is DamageOutcome && ((DamageOutcome) i).IsCriticalHit))
                {
                    _targetsReactions[target] = ESkillReaction.Critical;
                }
                else if (baseEffectOutcomes.Any(i => i.Target.UniqueId == target && !(i is MissOutcome || i is DodgeOutcome)))
                {
                    _targetsReactions[target] = ESkillReaction.Hit;
                }
                else
                {
                    _targetsReactions[target] = ESkillReaction.Miss;
                }
            }
        }

        /// <summary>
        /// Plays and records nothing when the skill maps no animation, or an empty name, to this
        /// reaction.
        /// </summary>
        private void ExecuteReaction(string characterId, ESkillReaction reactionType, bool needToWait, IDictionary<ESkillReaction, string> reactionDictionary)
        {
            if (reactionDictionary.TryGetValue(reactionType, out string reaction) && !string.IsNullOrEmpty(reaction))
            {
                _executingReaction.Add(characterId);
                _animationManager.PlayAnimation(characterId, reaction, useBlend: false, needToWait: needToWait);
            }
        }

        /// <summary>
        /// Does nothing while GetCurrentSkillInfo returns null. The attacker is always played with
        /// the combined reaction from _attackerReaction.
        /// </summary>
        public void ExecuteAttackerReaction()
        {
            SkillInfo skillInfo = _skillManager.GetCurrentSkillInfo();

            if (skillInfo == null)
            {
                return;
            }

            IDictionary<ESkillReaction, string> attackerReactions = skillInfo.Reactions.AttackerReactions;
            ExecuteReaction(_characterManager.SelectedAttacker, _attackerReaction, needToWait: true, reactionDictionary: attackerReactions);
        }

        public void ExecuteDefendersReactions()
        {
            SkillInfo skillInfo = _skillManager.GetCurrentSkillInfo();

            if (skillInfo == null)
            {
                return;
            }

            IDictionary<ESkillReaction, string> defendersReactions = skillInfo.Reactions.DefendersReactions;

            // With no reactions set, every selected defender plays the Hit reaction. Otherwise
            // only the mapped targets react, whether or not they are selected.
            if (_targetsReactions.Count == 0)
            {
                for (int x = 0; x < _characterManager.SelectedDefenders.Count; x++)
                {
                    ExecuteReaction(_characterManager.SelectedDefenders[x], ESkillReaction.Hit, needToWait: true, reactionDictionary: defendersReactions);
                }
            }
            else
            {
                foreach (var targetReaction in _targetsReactions)
                {
                    ExecuteReaction(targetReaction.Key, targetReaction.Value, needToWait: true, reactionDictionary: defendersReactions);
                }
            }
        }
    }
}
