/*
 * Executes the chosen skill, then each counter it triggers, gathering events from every step and
 * starting the skill's cooldown once at the end. Each run uses its own PrankStateContext, and
 * AfterSkill passives fire for the main skill and again for each counter.
 */
using System.Collections.Generic;
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.Flow.Events;
using Branevia.Pepe.Battle.Flow.Validator;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Battle.Flow.Strategies
{
    public class PrankStrategy : BaseStateStrategy
    {
        public PrankStrategy(PrankModel prankModel) : base(prankModel, EPrankFlowState.Prank)
        {
        }

        protected override void InternalHandleState()
        {
            // When no skill is chosen, nothing runs and no cooldown starts; the flow still goes on
            // to TurnEnd.
            if (_prankModel.SelectedSkill == null)
                return;

            var attacker = _prankModel.TurnOwner;
            var defender = _prankModel.SelectedTarget;
            var skillUsed = _prankModel.SelectedSkill;

            IPrankCounterValidator counterValidator = _prankModel.CounterValidator;

            List<CounterSkillData> counterSkillToExecute;

            using (PrankStateContext context = new PrankStateContext(_prankModel))
            {
                _prankModel.SkillHandler.RunSkill(skillUsed, EActivationMoment.ActiveSkillExecution, context, attacker);

                // Counters are found from the main skill's new outcomes only, before those
                // outcomes move into CurrentOutcomes.
                counterSkillToExecute = counterValidator.GetCounterSkills(context.NewOutcomes);

                // Moving the new outcomes into CurrentOutcomes lets AfterSkill passives see what
                // the skill did.
                context.CurrentOutcomes.AddRange(context.NewOutcomes);
                context.NewOutcomes.Clear();

                _prankModel.PassiveHandler.RunPassives(context, EActivationMoment.AfterSkill);

                AddFlowEvent(context.Events);                
            }

            for (int i = 0; i < counterSkillToExecute.Count; i++)
            {
                var counterData = counterSkillToExecute[i];

                // This is checked for each counter, so a character knocked out by an earlier
                // counter neither counters nor gets countered.
                if (counterData.Owner.IsKnockedOut || counterData.Target.IsKnockedOut)
                {
                    continue;
                }

                // During the counter, the model's selected target is the counter target; the
                // original defender is put back once the counter finishes.
                _prankModel.SelectedTarget = counterData.Target;

                using (PrankStateContext counterContext = new PrankStateContext(_prankModel))
                {
                    var counterOutcome = new CounterOutcome(counterData.Owner, counterData.Target);

                    // This event is added before the skill runs, so it comes ahead of the counter
                    // skill's own events.
                    counterContext.Events.Add(new CounterPrankFlowEvent() { Source = counterData.Owner, Outcome = counterOutcome});

                    _prankModel.SkillHandler.RunSkill(counterData.Skill, EActivationMoment.ActiveSkillExecution, counterContext, counterData.Owner);

                    // The counter outcome goes in ahead of the skill's outcomes that AfterSkill
                    // passives see.
                    counterContext.CurrentOutcomes.Add(counterOutcome);
                    counterContext.CurrentOutcomes.AddRange(counterContext.NewOutcomes);
                    counterContext.NewOutcomes.Clear();

                    _prankModel.PassiveHandler.RunPassives(counterContext, EActivationMoment.AfterSkill);

                    AddFlowEvent(counterContext.Events);
                }

                _prankModel.SelectedTarget = defender;
            }

            skillUsed.StartCooldown();
        }
        
        protected override EPrankFlowState GetNextState()
        {
            return EPrankFlowState.TurnEnd;
        }        
    }
}
