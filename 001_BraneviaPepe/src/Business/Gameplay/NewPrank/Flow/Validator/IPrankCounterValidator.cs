/*
 * Returns counter skill data for a given list of effect outcomes as an enumerable sequence.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Validator
{
  public interface IPrankCounterValidator
  {
    IEnumerable<CounterSkillData> GetCounterSkills(IList<IEffectOutcome> outcomes);
  }
}
