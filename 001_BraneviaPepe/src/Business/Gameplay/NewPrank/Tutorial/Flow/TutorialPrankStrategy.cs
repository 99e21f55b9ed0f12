/*
 * Resolves the Prank state of a tutorial battle with scripted damage. The damage equals the
 * tutorial's skill power for the current attacker and skill, and attack and defense do not change
 * it. The step records a damage outcome, plus a knockout outcome when health would reach zero or
 * less. It then emits a skill event and an optional KO event, applies the damage and advances the
 * attacker's tutorial turn. The next state is always TurnEnd.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Tutorial.Flow
{
    using System.Collections.Generic;
    using System.Linq;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Events;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Strategies;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Maestro;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome;

    public class TutorialPrankStrategy : BaseStateStrategy
    {
        private readonly TutorialBattleInfo _tutorialBattleInfo;

        public TutorialPrankStrategy(PrankModel prankModel, TutorialBattleInfo tutorialInfo)
            : base(prankModel, EPrankMaestroStates.Prank)
        {
            _tutorialBattleInfo = tutorialInfo;
        }

        protected override EPrankMaestroStates GetNextState()
        {
            return EPrankMaestroStates.TurnEnd;
        }

        protected override void InternalHandleState()
        {
            var skill = _prankModel.SelectedSkill;
            UsePrankSkill(skill, _prankModel.TurnOwner);
        }
        
        /// <summary>
        /// Outcomes are computed from health before damage is applied; the health change happens
        /// last.
        /// </summary>
        private void UsePrankSkill(ISkill skill, PrankCharacter effectOwner)
        {
            var target = _prankModel.SelectedTarget;
            var attacker = _prankModel.TurnOwner;
            // The scripted power is the damage amount; the skill's own effects are not run.
            var power = _tutorialBattleInfo.GetSkillPower(attacker, _prankModel.SelectedSkill);
            var baseAttack = attacker.Stats.Attack.BaseValue;
            var attack = attacker.Stats.Attack.CurrentValue;
            // Remaining health after the hit. For example, 120 health with power 50 gives 70, and
            // power 150 gives -30, which counts as a knockout.
            var damageResult = target.Stats.Health.CurrentValue - power;
            var defense = target.Stats.Defense.CurrentValue;
            var powerOnly = power * 1.0f;
            var isKnockOut = damageResult <= 0;

            // Built only to label the outcomes.
            var damageEffect = new DealDamageEffect(ETargetType.SelectedTarget, 1.0f, 0.0f, 1.0f, true, 1);
            var effectOutcomes = new List<IEffectOutcome>
            {
                new DamageOutcome(damageEffect, attacker, target, power, damageResult, baseAttack, attack, defense, powerOnly)
            };

            // The flag is set before the events are queued, so the KO state is already visible to
            // their consumers.
            if (isKnockOut)
            {
                target.IsKnockedOut = true;
                effectOutcomes.Add(new KnockoutOutcome(damageEffect, attacker, target));
            }
                                    
            // The skill event is queued before any KO event.
            AddFlowEvent(new CharacterSkillPrankFlowEvent
            {
                UsedSkill = skill,
                Source = effectOwner,
                EffectOutcomes = effectOutcomes.ToArray()
            });

            if (isKnockOut)
            {
                AddFlowEvent(new KOPrankFlowEvent
                {
                    Targets = new[] {target}
                });
            }

            // Applied after the events, which already carry the precomputed result.
            target.Stats.Health.Damage(power);

            // Done last, after power has been read for this turn.
            _tutorialBattleInfo.IncrementTurn(_prankModel.TurnOwner);
        }
    }
}
