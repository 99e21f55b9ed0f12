/*
 * Shared base for effects that act on each target separately. Handle resolves targets through the
 * model's TargetValidator and skips knocked-out ones. For each remaining target it builds a
 * payload with GetPayload and rolls CheckHit; a hit goes to the subclass's Hit, and a miss adds a
 * MissOutcome. The one-type-parameter variant uses EffectHandlerPayload, while handlers that need
 * extra per-target data supply their own payload type.
 */
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.Flow.Validator;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
    public readonly struct EffectHandlerPayload<TEffect> where TEffect : BaseEffect
    {
        public EffectHandlerPayload(TEffect effect, PrankCharacter perpetrator, PrankCharacter target)
        {
            Effect = effect;
            Perpetrator = perpetrator;
            Target = target;
        }
            
        public TEffect Effect           { get; }
        public PrankCharacter Perpetrator   { get; }
        public PrankCharacter Target        { get; }
    }

    public abstract class PerTargetEffectHandler<TEffect> : PerTargetEffectHandler<TEffect, EffectHandlerPayload<TEffect>> where TEffect : BaseEffect
    {
        public override EffectHandlerPayload<TEffect> GetPayload(TEffect effect, PrankCharacter perpetrator, PrankCharacter target)
        {
            return new EffectHandlerPayload<TEffect>(effect, perpetrator, target);
        }
    }

    public abstract class PerTargetEffectHandler<TEffect, TPayload> : IEffectHandler<TEffect> where TEffect : BaseEffect
    {
        public abstract void Hit(PrankTriggerContext triggerContext, TPayload payload);

        public void Handle(PrankTriggerContext triggerContext, PrankCharacter perpetrator, BaseEffect effect)
        {
            // Throws InvalidCastException if the effect is not a TEffect, so callers must route
            // each effect to its matching handler.
            TEffect concreteEffect = (TEffect) effect;
            Handle(triggerContext, perpetrator, concreteEffect);
        }

        public void Handle(PrankTriggerContext triggerContext, PrankCharacter perpetrator, TEffect effect)
        {
            PrankModel model = triggerContext.PrankModel;
            
            var targets = model.TargetValidator.GetTargets(effect.Target, perpetrator);

            // Disposed when the using block ends, so nothing should keep a reference to this list
            // past the loop.
            using (PooledList<PrankCharacter> pooledTargets = PooledList<PrankCharacter>.Get(targets))
            {
                for (int i = 0; i < pooledTargets.Count; i++)
                {
                    PrankCharacter target = pooledTargets[i];

                    // Knocked-out targets get no payload, no roll and no outcome, not even a miss.
                    if (target.IsKnockedOut)
                    {
                        continue;
                    }
                
                    // Built before the roll, so GetPayload also runs for targets that end up
                    // missed.
                    TPayload payload = GetPayload(effect, perpetrator, target);
                
                    if (CheckHit(effect.Chance, model.RandomNumberGenerator))
                    {
                        Hit(triggerContext, payload);
                    }
                    else
                    {
                        MissOutcome<TEffect> missOutcome = new MissOutcome<TEffect>(effect, perpetrator, target);
                        triggerContext.NewOutcomes.Add(missOutcome);
                    }
                }
            }
        }

        public abstract TPayload GetPayload(TEffect triggerContext, PrankCharacter perpetrator, PrankCharacter target);

        protected virtual bool CheckHit(float chance, IPrankRandomNumberGenerator rng)
        {
            // A chance of 1 or more hits without drawing from the rng, which leaves the random
            // sequence untouched; otherwise chance 0.25 with a draw of 0.4 misses, and a draw of
            // 0.1 hits.
            return chance >= 1 || rng.GetRandomFloat() < chance;
        }
    }
}
