/*
 * Character constraint that keeps only the characters listed among the model's valid targets of a
 * fixed target type, as seen from self.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Condition.Constraint.Character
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

        public IEnumerable<PrankCharacter> Constrain(PrankCharacter self, PrankModel model, IEnumerable<PrankCharacter> characters)
        {
            // The target list is reused and refilled on each call; the returned Where checks
            // membership against the list as it stands when the result is enumerated.
            _validTargets.Clear();
            _validTargets.AddRange(model.GetTargetValidator().GetTargets(_targetType, self));
            return characters.Where(_validTargets.Contains);
        }
    }
}
