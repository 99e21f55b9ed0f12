/*
 * Runs every character's passive skills against a context's outcomes, then runs them again on
 * whatever new outcomes they produce, until a pass yields none. Each queued context gets one pass
 * in which every passive runs in a fresh child context. A child that produced outcomes is queued
 * again with those outcomes as its current ones, and all new outcomes and events flow back into
 * the caller's context.
 */
using System.Collections.Generic;
using Branevia.Pepe.Battle.Flow.Events;
using Branevia.Pepe.Battle.Skills.Effect;

namespace Branevia.Pepe.Battle.Skills
{
    internal class PassiveHandler
    {
        private readonly Queue<PrankContext> _contextQueue = new Queue<PrankContext>();
        private readonly List<SkillInfo> _passiveList = new List<SkillInfo>();

        public void AddPassiveToList(ISkill skill, Model.PrankCharacter owner)
        {
            _passiveList.Add(new SkillInfo { Owner = owner, Skill = skill });
        }

        /// <summary>
        /// Matching entries are overwritten with an empty SkillInfo instead of being removed, so
        /// the list's count and indices stay put and the run loop skips them. Every entry with the
        /// same skill Id and owner UniqueId is cleared.
        /// </summary>
        public void RemovePassiveFromList(ISkill skill, Model.PrankCharacter owner)
        {
            for (int i = 0; i < _passiveList.Count; i++)
            {
                if (_passiveList[i].IsValidSkillInfo && _passiveList[i].Skill.Id == skill.Id && _passiveList[i].Owner.UniqueId == owner.UniqueId)
                { _passiveList[i] = new SkillInfo(); }
            }
        }

        public void RunPassives(PrankContext context, EActivationMoment moment)
        {
            // Rebuilt from each character's PassiveSkills, in AllCharacters order, replacing
            // whatever the list held.
            _passiveList.Clear();
            GetPassiveSkills(_passiveList, context.PrankModel);
            PrankStateContext passiveContext = new PrankStateContext(context.PrankModel);
            passiveContext.CurrentOutcomes.AddRange(context.CurrentOutcomes);

            _contextQueue.Clear();
            _contextQueue.Enqueue(passiveContext);

            while (_contextQueue.Count > 0)
            {
                using (PrankContext passiveQueuedContext = _contextQueue.Dequeue())
                {
                    // Count is read again on each iteration, so entries added during a run are
                    // visited in the same pass.
                    for (int i = 0; i < _passiveList.Count; i++)
                    {
                        if (!_passiveList[i].IsValidSkillInfo)
                        { continue; }
                        ISkill skill = _passiveList[i].Skill;
                        Model.PrankCharacter owner = _passiveList[i].Owner;
                        PrankStateContext skillContext = new PrankStateContext(passiveQueuedContext.PrankModel);
                        skillContext.CurrentOutcomes.AddRange(passiveQueuedContext.CurrentOutcomes);

                        // The skill's results are read back from skillContext's NewOutcomes and
                        // Events after this call.
                        context.PrankModel.SkillHandler.RunSkill(skill, moment, skillContext, owner);

                        if (skillContext.NewOutcomes.Count > 0)
                        {
                            passiveQueuedContext.NewOutcomes.AddRange(skillContext.NewOutcomes);
                            // Outcomes of injected skills still propagate, but their events are
                            // dropped.
                            if (!skill.InjectedSkill)
                            { passiveQueuedContext.Events.AddRange(skillContext.Events); }
                            // Turns the child into the next generation: its new outcomes become
                            // its current ones, so its queued pass reacts only to what this skill
                            // just produced.
                            skillContext.Events.Clear();
                            skillContext.CurrentOutcomes.Clear();
                            skillContext.CurrentOutcomes.AddRange(skillContext.NewOutcomes);
                            skillContext.NewOutcomes.Clear();
                            _contextQueue.Enqueue(skillContext);
                        }
                        else
                        {
                            skillContext.Dispose();
                        }
                    }
                    context.NewOutcomes.AddRange(passiveQueuedContext.NewOutcomes);
                    context.Events.AddRange(passiveQueuedContext.Events);
                    // Only the first pass uses the caller's moment. Example: a passive yields
                    // outcome X; the next pass runs every passive at AfterSkill with only X as its
                    // current outcomes.
                    moment = EActivationMoment.AfterSkill;
                }
            }
        }

        private static void GetPassiveSkills(List<SkillInfo> appendResult, Model.PrankModel prankModel)
        {
            for (int i = 0; i < prankModel.AllCharacters.Count; i++)
            {
                Model.PrankCharacter currentCharacter = prankModel.AllCharacters[i];
                for (int j = 0; j < currentCharacter.PassiveSkills.Count; j++)
                {
                    appendResult.Add(new SkillInfo { Owner = currentCharacter, Skill = currentCharacter.PassiveSkills[j] });
                }
            }
        }

        /// <summary>
        /// An entry is valid only when both Skill and Owner are set; a default struct marks a
        /// cleared entry.
        /// </summary>
        private struct SkillInfo
        {
            public ISkill Skill;
            public Model.PrankCharacter Owner;
            public bool IsValidSkillInfo { get { return Skill != null && Owner != null; } }
        }
    }
}
