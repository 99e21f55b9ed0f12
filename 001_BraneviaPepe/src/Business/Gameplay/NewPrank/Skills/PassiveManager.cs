/*
 * Holds global, static bookkeeping for passive skills during a prank. Initialize sets the model,
 * and ResetPassiveSkills fills a list of owner and skill pairs from every character allowed to use
 * passives. QueuePassiveSkills queues the pairs whose triggers fire for a moment, putting the last
 * skill user's passives first. RunPassives drains that queue, runs each skill, takes the pair off
 * the list and queues further passives from the new outcomes, so one passive can set off others.
 * GetOwnActivatedPassiveSkills checks one owner's passives without touching the list or the queue.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Events;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills
{
    public static class PassiveManager
    {
        /// <summary>
        /// Outcomes of the passive being run. The list is cleared for each dequeued skill and fed
        /// back into QueuePassiveSkills as the next round's trigger input.
        /// </summary>
        private static readonly List<IEffectOutcome> _newOutcomes;
        /// <summary>
        /// Returned by RunPassives and cleared at the start of each call, so the caller must
        /// consume it first.
        /// </summary>
        private static readonly List<BasePrankFlowEvent> _cachedFlowEvents;
        /// <summary>
        /// Owner and skill pairs that may still be queued. SortAvailableSkills orders them, and the
        /// list shrinks as passives run.
        /// </summary>
        private static readonly List<AvailableSkillInfo> _availableSkills;
        private static readonly List<SkillExecutionInfo> _cachedActivatedPassives;
        private static readonly Queue<SkillExecutionInfo> _passiveQueue;

        private static PrankModel _prankModel;
        /// <summary>
        /// The last user the list was sorted for; null forces the next QueuePassiveSkills call to
        /// sort.
        /// </summary>
        private static PrankCharacter _lastLastSkillUser;

        static PassiveManager()
        {
            _newOutcomes = new List<IEffectOutcome>();
            _cachedFlowEvents = new List<BasePrankFlowEvent>();
            _availableSkills = new List<AvailableSkillInfo>();
            _cachedActivatedPassives = new List<SkillExecutionInfo>();
            _passiveQueue = new Queue<SkillExecutionInfo>();
        }

        /// <summary>
        /// Must be called before the other methods that use the model, since they read it without a
        /// null check.
        /// </summary>
        public static void Initialize(PrankModel prankModel)
        {
            Clear();
            _prankModel = prankModel;
        }

        public static void Clear()
        {
            _prankModel = null;
            _lastLastSkillUser = null;
            _availableSkills.Clear();
            _cachedActivatedPassives.Clear();
            _passiveQueue.Clear();
        }

        /// <summary>
        /// Rebuilds the candidate list from scratch, so passives removed after running become
        /// available again. Characters the action validator rejects contribute none.
        /// </summary>
        public static void ResetPassiveSkills()
        {
            _availableSkills.Clear();
            _lastLastSkillUser = null;
            var actionValidator = _prankModel.GetActionValidator();
            for (int i = 0; i < _prankModel.AllCharacters.Count; i++)
            {
                var character = _prankModel.AllCharacters[i];
                if (!actionValidator.CanUsePassiveSkills(character))
                {
                    continue;
                }
                for (int j = 0; j < character.PassiveSkills.Count; j++)
                {
                    AddSkillToList(character.PassiveSkills[j], character);
                }
            }
        }

        /// <summary>
        /// Appends to the caller's list instead of the shared queue and reads the owner's passive
        /// skills directly. A passive already run and removed from the candidate list is still
        /// checked here.
        /// </summary>
        public static void GetOwnActivatedPassiveSkills(List<SkillExecutionInfo> output, EActivationMoment moment, IList<IEffectOutcome> outcomes, PrankCharacter owner)
        {
            if (moment == EActivationMoment.None)
            {
                return;
            }
            if (!_prankModel.GetActionValidator().CanUsePassiveSkills(owner))
            {
                return;
            }
            var passiveSkillList = owner.PassiveSkills;
            for (var i = 0; i < passiveSkillList.Count; i++)
            {
                SkillExecutionInfo executionInfo;
                if (SkillHandler.GetSkillExecutionInfo(passiveSkillList[i], owner, moment, outcomes, out executionInfo))
                {
                    output.Add(executionInfo);
                }
            }
        }

        public static void QueuePassiveSkills(EActivationMoment moment, IList<IEffectOutcome> outcomes, PrankCharacter lastSkillUser)
        {
            if (moment == EActivationMoment.None)
            {
                return;
            }
            // Sorting before the loop means pairs are enqueued in priority order: the last skill
            // user's passives first, then the others by owner unique id.
            SortAvailableSkills(lastSkillUser);
            for (int i = 0; i < _availableSkills.Count; i++)
            {
                var infoTuple = _availableSkills[i];
                SkillExecutionInfo executionInfo;
                if (SkillHandler.GetSkillExecutionInfo(infoTuple.Skill, infoTuple.Owner, moment, outcomes, out executionInfo))
                {
                    _passiveQueue.Enqueue(executionInfo);
                }
            }
            _prankModel.SaveCharacterSnapshots(); //this will run before the first passive skill in the queue will be run
        }

        public static IEnumerable<BasePrankFlowEvent> RunPassives()
        {
            _cachedFlowEvents.Clear();
            while (_passiveQueue.Count > 0)
            {
                _newOutcomes.Clear();
                var executionInfo = _passiveQueue.Dequeue();
                IList<IEffectOutcome> outcomes;
                IEnumerable<BasePrankFlowEvent> flowEvents;
                // Every queued skill runs with the AfterSkill moment, whatever moment it was
                // queued for. A skill that fails to run adds no events or outcomes but is still
                // taken off the list below.
                if (SkillHandler.RunSkill(executionInfo.Skill, executionInfo.Owner, EActivationMoment.AfterSkill, 
                                 executionInfo.TriggerEvaluations, executionInfo.InitialOutcomes, 
                                 out flowEvents, out outcomes))
                {
                    _cachedFlowEvents.AddRange(flowEvents);
                    _newOutcomes.AddRange(outcomes);
                }
                // Removing the pair after it is dequeued keeps later queueing rounds from picking
                // it again until ResetPassiveSkills; a copy already waiting in the queue still
                // runs.
                RemoveSkillFromList(executionInfo.Skill, executionInfo.Owner);
                // The owner of the passive just run becomes the last skill user, so its other
                // passives lead the next round, and only this passive's outcomes drive those
                // triggers.
                QueuePassiveSkills(EActivationMoment.AfterSkill, _newOutcomes, executionInfo.Owner);
            }
            _newOutcomes.Clear();
            return _cachedFlowEvents;
        }

        public static void AddSkillToList(BasePrankSkill skill, PrankCharacter owner)
        {
            _availableSkills.Add(new AvailableSkillInfo(owner, skill));
        }

        public static void RemoveSkillFromList(ISkill skill, PrankCharacter owner)
        {
            // Matches by skill Id and owner UniqueId rather than by reference, and removes every
            // matching entry.
            _availableSkills.RemoveAll(x => x.Skill.Id == skill.Id && x.Owner.UniqueId == owner.UniqueId);
        }

        /// <summary>
        /// For example, owners with unique ids "p2", "p1" and "p3", with "p3" as last user, give
        /// the order p3, p1, p2. Entries appended later by AddSkillToList stay at the end until the
        /// last user changes and the list is sorted again.
        /// </summary>
        private static void SortAvailableSkills(PrankCharacter lastSkillUser)
        {
            if (_lastLastSkillUser == lastSkillUser)
            { //the list only needs to be updated the first time a skill is executed by this player
                return;
            }
            _lastLastSkillUser = lastSkillUser;
            // Ties between other owners sort by ordinal unique id so the order does not depend on
            // list position. Two entries both owned by the last user compare equal, so their
            // relative order is not defined.
            _availableSkills.Sort((leftInfo, rightInfo) =>
                                      {
                                          if (leftInfo.Owner == lastSkillUser && rightInfo.Owner == lastSkillUser)
                                          {
                                              return 0;
                                          }
                                          if (leftInfo.Owner == lastSkillUser)
                                          {
                                              return -1;
                                          }
                                          if (rightInfo.Owner == lastSkillUser)
                                          {
                                              return 1;
                                          }
                                          return string.Compare(leftInfo.Owner.UniqueId, rightInfo.Owner.UniqueId, System.StringComparison.Ordinal);
                                      }
            );
        }

        private class AvailableSkillInfo
        {
            public AvailableSkillInfo(PrankCharacter owner, BasePrankSkill skill)
            {
                Owner = owner;
                Skill = skill;
            }

            public PrankCharacter Owner { get; private set; }

            public BasePrankSkill Skill { get; private set; }
        }
    }

    /// <summary>
    /// A snapshot of one triggered skill waiting to run, holding the owner plus the trigger
    /// evaluations and outcomes that fired it.
    /// </summary>
    public class SkillExecutionInfo
    {
        public SkillExecutionInfo(ISkill skill, IEnumerable<Condition.ConditionEvaluation> triggerEvaluations, PrankCharacter owner, IEnumerable<IEffectOutcome> initialOutcomes)
        {
            Skill = skill;
            // Both sequences are copied into new lists, so clearing or reusing the source
            // collection afterwards, as happens to shared buffers, does not change the queued
            // info.
            TriggerEvaluations = new List<Condition.ConditionEvaluation>(triggerEvaluations);
            Owner = owner;
            InitialOutcomes = new List<IEffectOutcome>(initialOutcomes);
        }

        public ISkill Skill { get; private set; }

        public List<Condition.ConditionEvaluation> TriggerEvaluations { get; private set; }

        public PrankCharacter Owner { get; private set; }

        public List<IEffectOutcome> InitialOutcomes { get; private set; }
    }
}
