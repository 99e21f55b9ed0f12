/*
 * Generic handler that gives a target a skill named by a timed effect, either at once or for a
 * limited time. Permanent and instant durations grant the skill directly in Hit. Any other
 * duration wraps the effect in an ActiveEffect with a rolled tick count, with this class as its
 * handler: the skill is granted in OnApply and taken away in OnRemove. Subclasses supply the skill
 * id and the outcomes recorded on grant and removal.
 */
using System;
using Branevia.Pepe.Battle.Flow.Validator;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Model.ActiveEffects;
using Branevia.Pepe.Battle.Skills.Enumeration;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
    public abstract class BaseGrantSkillEffectHandler<T> : PerTargetEffectHandler<T>, IActiveEffectHandler<ActiveEffect<T>> where T : BaseTimedEffect
    {
        /// <summary>
        /// Called after a skill is granted; the returned outcome is added to the context's new
        /// outcomes.
        /// </summary>
        protected abstract BaseEffectOutcome CreateApplicationOutcome(T effect, PrankCharacter perpetrator, PrankCharacter target);
        /// <summary>
        /// Called only when OnRemove actually removed a passive or active skill from the target.
        /// </summary>
        protected abstract BaseEffectOutcome CreateRemovalOutcome(T effect, PrankCharacter perpetrator, PrankCharacter target);

        /// <summary>
        /// The skill id is used both to load the definition and to find the granted skill again,
        /// and matching on removal ignores case.
        /// </summary>
        protected abstract string GetSkillId(T effect);

        protected BaseGrantSkillEffectHandler()
            : base()
        {
        }

        #region PrankEffectHandler implementation

        public override void Hit(PrankTriggerContext triggerContext, EffectHandlerPayload<T> payload)
        {
            EffectDuration duration = payload.Effect.Duration;

            // These durations grant at once without creating an active effect, so the grant is not
            // tied to an active effect that could later call OnRemove.
            if (duration.TickEvent == EDurationTickEvent.Permanent || duration.TickEvent == EDurationTickEvent.Instant)
            {
                GrantSkill(triggerContext, payload);
            }
            else
            {
                IPrankIntervalValidator intervalValidator = triggerContext.PrankModel.IntervalValidator;
                // Other tick events, such as Toggle or TurnEnd, land here, and the tick count is
                // rolled once from the duration's interval.
                int durationTicks = intervalValidator.GetRandomValueInInterval(payload.Effect.Duration.Ticks);

                // Passing this handler makes OnApply and OnRemove below the callbacks for the
                // active effect's lifetime.
                ActiveEffect<T> activeEffect = new ActiveEffect<T>(this, triggerContext, payload.Effect, durationTicks, payload.Perpetrator, payload.Target);
                payload.Target.ActiveEffects.Add(triggerContext, activeEffect);
            }
        }

        #endregion

        #region IActiveEffectHandler implementation

        public void OnApply(PrankContext context, ActiveEffect<T> activeEffect)
        {
            T effect = activeEffect.Effect;
            PrankCharacter perpetrator = activeEffect.Perpetrator;
            PrankCharacter target = activeEffect.Target;

            // Rebuilds a payload from the active effect so the shared GrantSkill path is reused.
            EffectHandlerPayload<T> payload = new EffectHandlerPayload<T>(effect, perpetrator, target);

            GrantSkill(context, payload);
        }

        public void OnRemove(PrankContext context, ActiveEffect<T> activeEffect)
        {
            T effect = activeEffect.Effect;
            PrankCharacter perpetrator = activeEffect.Perpetrator;
            PrankCharacter target = activeEffect.Target;

            // Find returns only the first skill whose id matches, ignoring case, so if the same
            // skill was granted twice, one removal takes away one copy from each list.
            PrankPassiveSkill passiveSkill = target.PassiveSkills.Find(x => string.Equals(x.Id, GetSkillId(effect), StringComparison.OrdinalIgnoreCase));

            if (passiveSkill != null)
            {
                target.PassiveSkills.Remove(passiveSkill);
                // Keeps the passive handler's list in step with the character's own list,
                // mirroring AddPassiveToList in GrantSkill.
                context.PrankModel.PassiveHandler.RemovePassiveFromList(passiveSkill, target);
            }

            PrankActiveSkill activeSkill = target.ActiveSkills.Find(x => string.Equals(x.Id, GetSkillId(effect), StringComparison.OrdinalIgnoreCase));

            if (activeSkill != null)
            {
                target.ActiveSkills.Remove(activeSkill);
            }

            // No removal outcome is recorded when the target held neither kind of skill with this
            // id.
            if (passiveSkill == null && activeSkill == null)
            {
                return;
            }

            context.NewOutcomes.Add(CreateRemovalOutcome(effect, perpetrator, target));
        }

        #endregion

        #region Private Methods
        
        private void GrantSkill(PrankContext context, EffectHandlerPayload<T> payload)
        {
            T effect = payload.Effect;
            PrankCharacter perpetrator = payload.Perpetrator;
            PrankCharacter target = payload.Target;

            // An unknown id only logs to standard error and returns, so no skill is added and no
            // application outcome is recorded.
            ISkill skillDefinition = context.PrankModel.SkillDataProvider.GetSkill(GetSkillId(effect));

            if (skillDefinition == null)
            {
                Console.Error.WriteLine("[{0}::GrantSkill] Skill not found or preloaded: {1}", GetType().Name, GetSkillId(effect));
                return;
            }

            switch (skillDefinition.SkillType)
            {
                case ESkillType.Active:
                    PrankActiveSkill newActiveSkill = new PrankActiveSkill(skillDefinition);
                    target.ActiveSkills.Add(newActiveSkill);
                    break;

                default:
                    // Any type other than Active becomes a passive, built as a toggle passive when
                    // the definition is a ToggleSkill.
                    ToggleSkill toggleSkill = skillDefinition as ToggleSkill;
                    PrankPassiveSkill newPassiveSkill = toggleSkill != null
                        ? new PrankPassiveToggleSkill(toggleSkill)
                        : new PrankPassiveSkill(skillDefinition);

                    target.PassiveSkills.Add(newPassiveSkill);

                    context.PrankModel.PassiveHandler.AddPassiveToList(newPassiveSkill, target);
                    break;
            }

            context.NewOutcomes.Add(CreateApplicationOutcome(effect, perpetrator, target));
        }

        #endregion
    }
}
