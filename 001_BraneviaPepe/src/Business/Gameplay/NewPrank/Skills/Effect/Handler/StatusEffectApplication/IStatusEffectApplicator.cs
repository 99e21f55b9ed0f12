/*
 * Applies a status effect, acts on it at turn start and at turn end, and removes it; each step
 * returns the effect outcomes it produced. GetDescription builds a text for a status effect type
 * and a count.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Handler.StatusEffectApplication
{
	using System.Collections.Generic;
	using Model;
	using NewPrank.Model;

	public interface IStatusEffectApplicator
	{
		IEnumerable<IEffectOutcome> Apply(PrankModel prankModel, ApplyStatusEffect effect, PrankCharacter perpetrator, PrankCharacter target);

		/// <summary>
		/// The turn start and turn end variants also receive a snapshot of the perpetrator's stats
		/// alongside the live perpetrator.
		/// </summary>
		IEnumerable<IEffectOutcome> ApplyOnTurnStart(PrankModel prankModel, ApplyStatusEffect effect, PrankCharacter perpetrator, PrankCharacter target, PrankCharacterStats perpetratorStatsSnapshot);

		IEnumerable<IEffectOutcome> ApplyOnTurnEnd(PrankModel prankModel, ApplyStatusEffect effect, PrankCharacter perpetrator, PrankCharacter target, PrankCharacterStats perpetratorStatsSnapshot);

		IEnumerable<IEffectOutcome> Remove(PrankModel prankModel, ApplyStatusEffect effect, PrankCharacter perpetrator, PrankCharacter target);

		string GetDescription(EStatusEffectType statusEffect, int count);
	}
}
