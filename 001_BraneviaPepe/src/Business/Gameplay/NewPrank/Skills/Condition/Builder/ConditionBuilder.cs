/*
 * Fluent builder for skill conditions. Callers add activation moments, character constraints and
 * outcome constraints for two character sets, X and Z, then Build copies these into an ICondition
 * bound to a target type. At evaluation, each set starts as all characters in the model and is
 * narrowed by its character constraints in the order they were added; the outcome constraints then
 * narrow both sets together. The condition passes only if the resulting sets meet the target
 * type's cardinality. The builder keeps its lists after Build, and Clear resets it for reuse.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Condition.Constraint;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Condition.Constraint.Character;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Parameter;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Condition.Builder
{
    public class ConditionBuilder
    {
        /// <summary>
        /// Holds copies of the builder's settings; the two character hash sets are scratch space
        /// refilled on each Evaluate call, and the same set instances are passed to every
        /// ConditionEvaluation it returns.
        /// </summary>
        private class BuiltCondition : ICondition
        {
            private readonly ETargetType _conditionTargetType;
            private readonly HashSet<EActivationMoment> _activationMoments;
            private readonly HashSet<PrankCharacter> _xCharacters;
            private readonly HashSet<PrankCharacter> _zCharacters;
            private readonly List<ICharacterConstraint> _xConstraints;
            private readonly List<ICharacterConstraint> _zConstraints;
            private readonly List<IOutcomeConstraint> _xOutcomeConstraints;
            private readonly List<IOutcomeConstraint> _zOutcomeConstraints;

            public BuiltCondition(ETargetType targetType,
                bool overwriteConditionalTargets,
                IEnumerable<EActivationMoment> activationMoments,
                IEnumerable<ICharacterConstraint> xConstraints,
                IEnumerable<ICharacterConstraint> zConstraints,
                IEnumerable<IOutcomeConstraint> xOutcomeConstraints,
                IEnumerable<IOutcomeConstraint> zOutcomeConstraints)
            {
                OverwriteConditionalTargets = overwriteConditionalTargets;
                _conditionTargetType = targetType;
                // The collection constructors copy the builder's contents, so later Add or Clear
                // calls on the builder do not change this condition; duplicate moments collapse in
                // the hash set.
                _activationMoments = new HashSet<EActivationMoment>(activationMoments);
                _xConstraints = new List<ICharacterConstraint>(xConstraints);
                _zConstraints = new List<ICharacterConstraint>(zConstraints);
                _xOutcomeConstraints = new List<IOutcomeConstraint>(xOutcomeConstraints);
                _zOutcomeConstraints = new List<IOutcomeConstraint>(zOutcomeConstraints);
                _xCharacters = new HashSet<PrankCharacter>();
                _zCharacters = new HashSet<PrankCharacter>();
            }

            public bool OverwriteConditionalTargets { get; private set; }

            public ETargetCardinality TargetCardinality
            {
                // Recomputed from the target type on every read.
                get { return SkillSystemEnumerations.GetTargetTypeCardinality(_conditionTargetType); }
            }

            public ConditionEvaluation Evaluate(PrankCharacter self, PrankModel model, EActivationMoment activation,
                IList<IEffectOutcome> outcomes)
            {
                // An empty moment set means the condition applies at any activation moment.
                if (_activationMoments.Count > 0 && !_activationMoments.Contains(activation))
                {
                    return ConditionEvaluation.Failed;
                }
                IEnumerable<PrankCharacter> xEnumerator = model.AllCharacters;
                IEnumerable<PrankCharacter> zEnumerator = model.AllCharacters;

                // Each constraint receives the previous one's result, so the constraints narrow
                // the set one after another.
                for (int i = 0; i < _xConstraints.Count; ++i)
                {
                    xEnumerator = _xConstraints[i].Constrain(self, model, xEnumerator);
                }
                for (int i = 0; i < _zConstraints.Count; ++i)
                {
                    zEnumerator = _zConstraints[i].Constrain(self, model, zEnumerator);
                }
                // X outcome constraints receive X as the first set and Z as the second, and Z
                // outcome constraints receive them swapped, so either kind can narrow both sets
                // from the outcomes.
                for (int i = 0; i < _xOutcomeConstraints.Count; ++i)
                {
                    _xOutcomeConstraints[i].Constrain(outcomes, ref xEnumerator, ref zEnumerator);
                }
                for (int i = 0; i < _zOutcomeConstraints.Count; ++i)
                {
                    _zOutcomeConstraints[i].Constrain(outcomes, ref zEnumerator, ref xEnumerator);
                }

                // Loading the filtered sequences into sets removes duplicates and fixes the counts
                // compared below.
                _xCharacters.Clear();
                _zCharacters.Clear();
                _xCharacters.UnionWith(xEnumerator);
                _zCharacters.UnionWith(zEnumerator);

                // For All, X must match the number of valid targets for the condition's target
                // type, and Z must be non-empty: with 3 valid targets, 3 X characters and 1 Z
                // character the condition passes, while 2 X characters fail it.
                if (TargetCardinality == ETargetCardinality.All)
                {
                    List<PrankCharacter> targets = model.GetTargetValidator().GetTargets(_conditionTargetType, self).ToList();

                    if (targets.Count == _xCharacters.Count && _zCharacters.Count > 0)
                    {
                        return new ConditionEvaluation(true, _xCharacters, _zCharacters);
                    }
                    return ConditionEvaluation.Failed;
                }

                // Any other cardinality needs at least one character in each set.
                if (_xCharacters.Count > 0 && _zCharacters.Count > 0)
                {
                    return new ConditionEvaluation(true, _xCharacters, _zCharacters);
                }
                return ConditionEvaluation.Failed;
            }
        }

        /// <summary>
        /// Settings accumulated by the Add and Set calls; Build hands these lists to
        /// BuiltCondition, which copies them.
        /// </summary>
        private readonly List<EActivationMoment> _activationMoments;
        private readonly List<ICharacterConstraint> _xConstraints;
        private readonly List<ICharacterConstraint> _zConstraints;
        private readonly List<IOutcomeConstraint> _xOutcomeConstraints;
        private readonly List<IOutcomeConstraint> _zOutcomeConstraints;
        private bool _overwriteConditionalTargets;

        public ConditionBuilder()
        {
            _activationMoments = new List<EActivationMoment>();
            _xConstraints = new List<ICharacterConstraint>();
            _zConstraints = new List<ICharacterConstraint>();
            _xOutcomeConstraints = new List<IOutcomeConstraint>();
            _zOutcomeConstraints = new List<IOutcomeConstraint>();
            // Conditional targets are overwritten unless a caller turns this off; Clear restores
            // the same default.
            _overwriteConditionalTargets = true;
        }

        /// <summary>
        /// Resets every list and the flag, so one builder can produce several unrelated conditions.
        /// </summary>
        public ConditionBuilder Clear()
        {
            _activationMoments.Clear();
            _xConstraints.Clear();
            _zConstraints.Clear();
            _xOutcomeConstraints.Clear();
            _zOutcomeConstraints.Clear();
            _overwriteConditionalTargets = true;
            return this;
        }

        public ConditionBuilder AddMomentConstraint(EActivationMoment activationMoment)
        {
            _activationMoments.Add(activationMoment);
            return this;
        }

        public ConditionBuilder SetOverwriteConditionalTargets(bool overwrite)
        {
            _overwriteConditionalTargets = overwrite;
            return this;
        }

        public ConditionBuilder AddXConstraint(ICharacterConstraint constraint)
        {
            _xConstraints.Add(constraint);
            return this;
        }

        /// <summary>
        /// Shorthand overloads that wrap a target type or a logical parameter in the matching
        /// character constraint.
        /// </summary>
        public ConditionBuilder AddXConstraint(ETargetType targetType)
        {
            return AddXConstraint(new TargetTypeConstraint(targetType));
        }

        public ConditionBuilder AddXConstraint(ILogicalParameter logicalParameter)
        {
            return AddXConstraint(new LogicalConstraint(logicalParameter));
        }

        public ConditionBuilder AddZConstraint(ICharacterConstraint constraint)
        {
            _zConstraints.Add(constraint);
            return this;
        }

        public ConditionBuilder AddZConstraint(ETargetType targetType)
        {
            return AddZConstraint(new TargetTypeConstraint(targetType));
        }

        public ConditionBuilder AddZConstraint(ILogicalParameter logicalParameter)
        {
            return AddZConstraint(new LogicalConstraint(logicalParameter));
        }

        /// <summary>
        /// Outcome constraints go into their own lists, which Evaluate applies after all character
        /// constraints regardless of the order of the Add calls.
        /// </summary>
        public ConditionBuilder AddXConstraint(IOutcomeConstraint constraint)
        {
            _xOutcomeConstraints.Add(constraint);
            return this;
        }

        public ConditionBuilder AddZConstraint(IOutcomeConstraint constraint)
        {
            _zOutcomeConstraints.Add(constraint);
            return this;
        }

        /// <summary>
        /// Each call yields an independent condition from the current settings; without a Clear, a
        /// following Build also includes everything added so far.
        /// </summary>
        public ICondition Build(ETargetType conditionTargetType)
        {
            return new BuiltCondition(conditionTargetType, _overwriteConditionalTargets, _activationMoments, _xConstraints, _zConstraints, _xOutcomeConstraints, _zOutcomeConstraints);
        }
    }
}
