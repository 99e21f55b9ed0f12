/*
 * Resolves targets: the valid targets for an attacker and the targets for a target type relative
 * to a character. It also holds conditional x and z target sets through paired push and pop calls
 * and resets random target picks.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Validator
{
  public interface IPrankTargetValidator
  {
    IEnumerable<PrankCharacter> GetValidTargetsFor(PrankCharacter attacker);
    IEnumerable<PrankCharacter> GetTargets(ETargetType targetType, PrankCharacter self);
    void PushConditionalTargets(IEnumerable<PrankCharacter> xTargets, IEnumerable<PrankCharacter> zTargets);
    void PopConditionalTargets();
    void ResetRandomTargets();
  }
}
