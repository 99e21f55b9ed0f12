/*
 * Intersects incoming characters with the targets the model's validator allows for one target
 * type, as seen from the perpetrator.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Condition.Constraint.Character
{
    public class TargetTypeConstraint : ICharacterConstraint
    {
        private readonly ETargetType _targetType;
        private readonly List<PrankCharacter> _validTargets;

        public TargetTypeConstraint(ETargetType targetType)
        {
            _targetType = targetType;

            _validTargets = new List<PrankCharacter>();
        }

        public IEnumerable<PrankCharacter> Constrain(PrankCharacter self, PrankModel model,
            IEnumerable<PrankCharacter> characters)
        {
            _validTargets.Clear();
            // The list is refilled eagerly here but read lazily by the returned query. Enumerating
            // an older result after another Constrain call on this instance sees the newer
            // targets.
            _validTargets.AddRange(model.TargetValidator.GetTargets(_targetType, self));

            return characters.Where(_validTargets.Contains);
        }
    }
}
