/*
 * Runs the turn owner's selected active skill, then each counter skill that its outcomes trigger,
 * and finally the passives queued along the way, before moving to TurnEnd. Events are added in
 * that order: skill, then counters, then passives.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Events;
using Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Validator;
using Branevia.Pepe.Business.Gameplay.NewPrank.Maestro;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Strategies
{
    public class PrankStrategy : BaseStateStrategy
    {
        public PrankStrategy(PrankModel prankModel) : base(prankModel, EPrankMaestroStates.Prank)
        {
        }

        protected override void InternalHandleState()
        {
            // With no selected skill nothing runs. HandleState still emits the start and end
            // events and moves on to TurnEnd.
            if (_prankModel.SelectedSkill == null)
            {
                return;
            }

            // Snapshots are taken before the cooldown starts or any skill effect applies.
            _prankModel.SaveCharacterSnapshots();

            var owner = _prankModel.TurnOwner;
            var target = _prankModel.SelectedTarget;
            var skill = _prankModel.SelectedSkill;

            skill.StartCooldown();
            PassiveManager.ResetPassiveSkills();

            IEnumerable<BasePrankFlowEvent> skillEvents;
            IList<IEffectOutcome> skillOutcomes;
            SkillHandler.RunSkill(skill, owner, EActivationMoment.ActiveSkillExecution, _emptyEvaluationList, _emptyOutcomeList, out skillEvents, out skillOutcomes);
            // Passives are only queued here and after each counter. RunPassives at the end
            // executes them once, after every counter.
            PassiveManager.QueuePassiveSkills(EActivationMoment.AfterSkill, skillOutcomes, owner);
            AddFlowEvent(skillEvents);

            var counterValidator = _prankModel.GetCounterValidator();
            var counterSkillsData = counterValidator.GetCounterSkills(skillOutcomes);
            var counterSkillsList = new List<CounterSkillData>();
            counterSkillsList.AddRange(counterSkillsData);
            for (var i = 0; i < counterSkillsList.Count; ++i)
            {
                var counterInfo = counterSkillsList[i];
                // RunSkill takes no target, so each counter's target is placed in the model's
                // selected target for its run. The player's original target is restored after the
                // loop.
                _prankModel.SelectedTarget = counterInfo.Target;
                IList<IEffectOutcome> counterOutcomes;
                // A counter's events and AfterSkill passives are kept only when RunSkill returns
                // true.
                if (SkillHandler.RunSkill(counterInfo.Skill, counterInfo.Owner, EActivationMoment.Counter, _emptyEvaluationList, _emptyOutcomeList, out skillEvents, out counterOutcomes))
                {
                    PassiveManager.QueuePassiveSkills(EActivationMoment.AfterSkill, counterOutcomes, counterInfo.Owner);
                    AddFlowEvent(skillEvents);
                }
            }

            _prankModel.SelectedTarget = target;
            var passiveEvents = PassiveManager.RunPassives();
            AddFlowEvent(passiveEvents);
        }
        
        protected override EPrankMaestroStates GetNextState()
        {
            return EPrankMaestroStates.TurnEnd;
        }
    }
}
