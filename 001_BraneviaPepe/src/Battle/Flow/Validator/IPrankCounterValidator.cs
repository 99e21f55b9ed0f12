/*
 * Maps a list of effect outcomes to a list of CounterSkillData entries.
 */
using System.Collections.Generic;

using Branevia.Pepe.Battle.Skills.Effect;

namespace Branevia.Pepe.Battle.Flow.Validator
{
    public interface IPrankCounterValidator
    {
        List<CounterSkillData> GetCounterSkills(IList<BaseEffectOutcome> outcomes);
    }
}
