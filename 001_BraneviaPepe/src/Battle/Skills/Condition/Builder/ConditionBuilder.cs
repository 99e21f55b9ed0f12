/*
 * Collects activation moments plus character and outcome constraints for two sets, X and Z, and
 * freezes them into an ICondition. Callers chain the Add methods, each returning the builder, then
 * call Build. At evaluation the moment is checked first. Next, each set's character constraints
 * narrow all characters in the order they were added, and outcome constraints narrow both sets
 * against the current effect outcomes. Finally the target type's cardinality decides pass or fail
 * and the activation count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Condition.Constraint;
using Branevia.Pepe.Battle.Skills.Condition.Constraint.Character;
using Branevia.Pepe.Battle.Skills.Effect;
using Branevia.Pepe.Battle.Skills.Parameter;

namespace Branevia.Pepe.Battle.Skills.Condition.Builder
{
    public class ConditionBuilder
    {
        /// <summary>
        /// Moments at which a built condition may pass. If none are added, Evaluate accepts every
        /// moment, and duplicates collapse once they are copied into the condition's HashSet.
        /// </summary>
        private readonly List<EActivationMoment> _activationMoments;
        /// <summary>
        /// Character filters for X, applied in the order added, each receiving the previous
        /// filter's output.
        /// </summary>
        private readonly List<ICharacterConstraint> _xConstraints;
        private readonly List<IOutcomeConstraint> _xOutcomeConstraints;
        private readonly List<ICharacterConstraint> _zConstraints;
        private readonly List<IOutcomeConstraint> _zOutcomeConstraints;

        public ConditionBuilder()
        {
            _activationMoments = new List<EActivationMoment>();
            _xConstraints = new List<ICharacterConstraint>();
            _zConstraints = new List<ICharacterConstraint>();
            _xOutcomeConstraints = new List<IOutcomeConstraint>();
            _zOutcomeConstraints = new List<IOutcomeConstraint>();
        }

        /// <summary>
        /// Appends to the list chosen by set. None drops the constraint silently, and any unlisted
        /// value drops it after writing to standard error. A null constraint is stored as given.
        /// </summary>
        public ConditionBuilder AddConstraint(EConstraintTarget set, ICharacterConstraint constraint)
        {
            IList<ICharacterConstraint> constraints = GetCharacterConstraints(set);

            if (constraints != null)
            {
                constraints.Add(constraint);
            }

            return this;
        }

        /// <summary>
        /// Same routing as the character overload, but into the outcome lists, which Evaluate runs
        /// after all character filters.
        /// </summary>
        public ConditionBuilder AddConstraint(EConstraintTarget set, IOutcomeConstraint constraint)
        {
            IList<IOutcomeConstraint> constraints = GetOutcomeConstraints(set);

            if (constraints != null)
            {
                constraints.Add(constraint);
            }

            return this;
        }

        /// <summary>
        /// Wraps the parameter so it keeps the characters for which it evaluates true, given the
        /// perpetrator and each candidate.
        /// </summary>
        public ConditionBuilder AddConstraint(EConstraintTarget set, ILogicalParameter logicalParameter)
        {
            return AddConstraint(set, new LogicalConstraint(logicalParameter));
        }

        /// <summary>
        /// Keeps only characters that the model's target validator returns for this target type and
        /// the perpetrator.
        /// </summary>
        public ConditionBuilder AddConstraint(EConstraintTarget set, ETargetType targetType)
        {
            return AddConstraint(set, new TargetTypeConstraint(targetType));
        }

        public ConditionBuilder AddConstraint(EConstraintTarget set, EPrankTeam team)
        {
            return AddConstraint(set, new PrankTeamConstraint(team));
        }

        public ConditionBuilder AddMomentConstraint(EActivationMoment activationMoment)
        {
            _activationMoments.Add(activationMoment);

            return this;
        }

        /// <summary>
        /// The AddX overloads fix the set to X and defer to the matching AddConstraint overload, so
        /// none of them reaches the None or error paths.
        /// </summary>
        public ConditionBuilder AddXConstraint(ICharacterConstraint constraint)
        {
            return AddConstraint(EConstraintTarget.X, constraint);
        }

        public ConditionBuilder AddXConstraint(EPrankTeam team)
        {
            return AddConstraint(EConstraintTarget.X, team);
        }

        public ConditionBuilder AddXConstraint(ETargetType targetType)
        {
            return AddConstraint(EConstraintTarget.X, targetType);
        }

        public ConditionBuilder AddXConstraint(ILogicalParameter logicalParameter)
        {
            return AddConstraint(EConstraintTarget.X, logicalParameter);
        }

        public ConditionBuilder AddXConstraint(IOutcomeConstraint constraint)
        {
            return AddConstraint(EConstraintTarget.X, constraint);
        }

        /// <summary>
        /// Z counterparts of the AddX overloads. Outcome constraints added here run with Z passed
        /// as their first set and X as their second.
        /// </summary>
        public ConditionBuilder AddZConstraint(ICharacterConstraint constraint)
        {
            return AddConstraint(EConstraintTarget.Z, constraint);
        }

        public ConditionBuilder AddZConstraint(EPrankTeam team)
        {
            return AddConstraint(EConstraintTarget.Z, team);
        }

        public ConditionBuilder AddZConstraint(ETargetType targetType)
        {
            return AddConstraint(EConstraintTarget.Z, targetType);
        }

        public ConditionBuilder AddZConstraint(ILogicalParameter logicalParameter)
        {
            return AddConstraint(EConstraintTarget.Z, logicalParameter);
        }

        public ConditionBuilder AddZConstraint(IOutcomeConstraint constraint)
        {
            return AddConstraint(EConstraintTarget.Z, constraint);
        }

        /// <summary>
        /// Each call creates a condition with its own copies of the five lists, so later additions
        /// do not reach it. The constraint instances inside are shared by every condition built
        /// from this builder.
        /// </summary>
        public ICondition Build(ETargetType conditionTargetType)
        {
            return new BuiltCondition(conditionTargetType,
                _activationMoments,
                _xConstraints,
                _zConstraints,
                _xOutcomeConstraints,
                _zOutcomeConstraints);
        }

        /// <summary>
        /// Returns the builder's live list so AddConstraint can append to it. Null tells the caller
        /// to skip.
        /// </summary>
        private IList<ICharacterConstraint> GetCharacterConstraints(EConstraintTarget set)
        {
            switch (set)
            {
                case EConstraintTarget.None:
                    return null;
                case EConstraintTarget.X:
                    return _xConstraints;
                case EConstraintTarget.Z:
                    return _zConstraints;
                default:
                    Console.Error.WriteLine("Wrong constraint set usage: " + set);
                    return null;
            }
        }

        private IList<IOutcomeConstraint> GetOutcomeConstraints(EConstraintTarget set)
        {
            switch (set)
            {
                case EConstraintTarget.None:
                    return null;
                case EConstraintTarget.X:
                    return _xOutcomeConstraints;
                case EConstraintTarget.Z:
                    return _zOutcomeConstraints;
                default:
                    Console.Error.WriteLine("Wrong constraint set usage: " + set);
                    return null;
            }
        }

        /// <summary>
        /// Snapshot of the builder's lists, plus two character sets that each Evaluate clears and
        /// refills rather than allocating new ones.
        /// </summary>
        private class BuiltCondition : ICondition
        {
            private readonly HashSet<EActivationMoment> _activationMoments;
            private readonly ETargetType _conditionTargetType;

            private readonly HashSet<PrankCharacter> _xCharacters;
            private readonly List<ICharacterConstraint> _xConstraints;
            private readonly List<IOutcomeConstraint> _xOutcomeConstraints;

            private readonly HashSet<PrankCharacter> _zCharacters;
            private readonly List<ICharacterConstraint> _zConstraints;
            private readonly List<IOutcomeConstraint> _zOutcomeConstraints;

            public BuiltCondition(ETargetType targetType,
                IEnumerable<EActivationMoment> activationMoments,
                IEnumerable<ICharacterConstraint> xConstraints,
                IEnumerable<ICharacterConstraint> zConstraints,
                IEnumerable<IOutcomeConstraint> xOutcomeConstraints,
                IEnumerable<IOutcomeConstraint> zOutcomeConstraints)
            {
                _conditionTargetType = targetType;
                _activationMoments = new HashSet<EActivationMoment>(activationMoments);
                _xConstraints = new List<ICharacterConstraint>(xConstraints);
                _zConstraints = new List<ICharacterConstraint>(zConstraints);
                _xOutcomeConstraints = new List<IOutcomeConstraint>(xOutcomeConstraints);
                _zOutcomeConstraints = new List<IOutcomeConstraint>(zOutcomeConstraints);

                _xCharacters = new HashSet<PrankCharacter>();
                _zCharacters = new HashSet<PrankCharacter>();
            }

            /// <summary>
            /// Returns Failed unless the moment matches and the filtered sets satisfy the target
            /// type's cardinality. On success the result carries X, Z and an activation count.
            /// </summary>
            public ConditionEvaluation Evaluate(EActivationMoment moment, PrankContext context,
                PrankCharacter perpetrator)
            {
                PrankModel model = context.PrankModel;
                IList<BaseEffectOutcome> outcomes = context.CurrentOutcomes;

                if (_activationMoments.Count > 0 && !_activationMoments.Contains(moment))
                {
                    return ConditionEvaluation.Failed;
                }

                // Both sets start from every character in the model, so a set with no constraints
                // stays everyone.
                IEnumerable<PrankCharacter> xCharacters = model.AllCharacters;
                IEnumerable<PrankCharacter> zCharacters = model.AllCharacters;

                // execute X constraints
                for (int i = 0; i < _xConstraints.Count; i++)
                {
                    // The shown character constraints return deferred Where queries, so this loop
                    // only chains them. The filtering runs when UnionWith enumerates below.
                    xCharacters = _xConstraints[i].Constrain(perpetrator, model, xCharacters);
                }

                // execute Z constraints
                for (int i = 0; i < _zConstraints.Count; i++)
                {
                    zCharacters = _zConstraints[i].Constrain(perpetrator, model, zCharacters);
                }

                // propagate to outcome constraints
                for (int i = 0; i < _xOutcomeConstraints.Count; i++)
                {
                    // X outcome filters receive (X, Z) and Z outcome filters receive (Z, X). So a
                    // DealsDamageConstraint added to Z keeps the Z characters that dealt damage
                    // and narrows X to the characters they hit.
                    _xOutcomeConstraints[i].Constrain(outcomes, ref xCharacters, ref zCharacters);
                }

                for (int i = 0; i < _zOutcomeConstraints.Count; i++)
                {
                    _zOutcomeConstraints[i].Constrain(outcomes, ref zCharacters, ref xCharacters);
                }

                // Clearing and refilling turns the query chains into sets and drops duplicates.
                // These same sets are what the result reports.
                _xCharacters.Clear();
                _zCharacters.Clear();

                _xCharacters.UnionWith(xCharacters);
                _zCharacters.UnionWith(zCharacters);

                ETargetCardinality cardinality = SkillSystemEnumerations.GetTargetTypeCardinality(_conditionTargetType);

                if (cardinality == ETargetCardinality.All)
                {
                    // specific to ALL target type, it must check if the constraints were enough to cover all the team
                    // then it ANDs with the _zCharacters output, because the character wanted some effect
                    List<PrankCharacter> targets = model.TargetValidator.GetTargets(_conditionTargetType, perpetrator).ToList();

                    // Compares counts only. Example: four valid targets, four X characters and at
                    // least one Z character give one activation, while three X characters fail.
                    if (targets.Count == _xCharacters.Count && _zCharacters.Count > 0)
                    {
                        return new ConditionEvaluation(true, 1, true, _xCharacters, _zCharacters);
                    }

                    return ConditionEvaluation.Failed;
                }

                if (_xCharacters.Count > 0 && _zCharacters.Count > 0)
                {
                    // Each fires once per X character, so three X characters give three
                    // activations. Any other cardinality fires once.
                    int activations = cardinality == ETargetCardinality.Each ? _xCharacters.Count : 1;

                    return new ConditionEvaluation(true, activations, true, _xCharacters, _zCharacters);
                }

                return ConditionEvaluation.Failed;
            }
        }
    }
}
