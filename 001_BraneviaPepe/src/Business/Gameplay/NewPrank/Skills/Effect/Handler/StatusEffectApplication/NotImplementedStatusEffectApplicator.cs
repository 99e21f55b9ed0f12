/*
 * Serves as the applicator for status types with no behavior: every hook logs a warning in the
 * Prank category naming the status type and changes nothing. Apply, Remove and both turn hooks
 * return empty outcome sequences, and the description is a fixed string, so callers still get a
 * non-null result.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome;
using Branevia.Util;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Handler.StatusEffectApplication
{
    /// <summary>
    /// Provides an empty mechanism to handle a not implemented status.
    /// </summary>
    public class NotImplementedStatusEffectApplicator : IStatusEffectApplicator
    {
        public NotImplementedStatusEffectApplicator()
        {
        }
        /// <summary>
        /// The warning fires on every call rather than once per type, so a status left on a
        /// character logs again each time a turn hook runs.
        /// </summary>
        public IEnumerable<IEffectOutcome> Apply(PrankModel prankModel, ApplyStatusEffect effect, PrankCharacter perpetrator, PrankCharacter target)
        {
            DebugLog.Warning($"Status effect '{effect.StatusEffectType}' not implemented", ELogCategory.Prank);

            return new IEffectOutcome[0];
        }

        /// <inheritdoc cref="IStatusEffectApplicator.Remove"/>
        public IEnumerable<IEffectOutcome> Remove(PrankModel prankModel, ApplyStatusEffect effect, PrankCharacter perpetrator, PrankCharacter target)
        {
            DebugLog.Warning($"Status effect '{effect.StatusEffectType}' not implemented", ELogCategory.Prank);

            return new IEffectOutcome[0];
        }

        /// <inheritdoc cref="IStatusEffectApplicator.ApplyOnTurnStart"/>
        public IEnumerable<IEffectOutcome> ApplyOnTurnStart(PrankModel prankModel, ApplyStatusEffect effect, PrankCharacter perpetrator, PrankCharacter target, PrankCharacterStats perpetratorStatsSnapshot)
        {
            DebugLog.Warning($"Status effect '{effect.StatusEffectType}' not implemented", ELogCategory.Prank);

            return new IEffectOutcome[0];
        }

        /// <inheritdoc cref="IStatusEffectApplicator.ApplyOnTurnEnd"/>
        public IEnumerable<IEffectOutcome> ApplyOnTurnEnd(PrankModel prankModel, ApplyStatusEffect effect, PrankCharacter perpetrator, PrankCharacter target, PrankCharacterStats perpetratorStatsSnapshot)
        {
            // Returns Enumerable.Empty here while the other hooks return new empty arrays; both
            // give callers an empty sequence.
            DebugLog.Warning($"Status effect '{effect.StatusEffectType}' not implemented", ELogCategory.Prank);

            return Enumerable.Empty<IEffectOutcome>();
        }

        /// <inheritdoc cref="IStatusEffectApplicator.GetDescription"/>
        public string GetDescription(EStatusEffectType statusEffect, int count)
        {
            DebugLog.Warning($"Status effect '{statusEffect}' not implemented", ELogCategory.Prank);

            // Returned as a fixed literal; unlike the other applicators, it does not use the
            // localization service.
            return "not_implemented";
        }
    }
}
