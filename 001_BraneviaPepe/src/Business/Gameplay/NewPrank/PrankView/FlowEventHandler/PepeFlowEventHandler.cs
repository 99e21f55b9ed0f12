/*
 * Translates each battle flow event into calls on the prank view manager, choosing the handling by
 * the event's runtime type; events of any other type are ignored. Skill events branch on skill
 * type. Active skills queue their reactions and feedback, then start the skill animation. Other
 * skills, together with counter, flushed and out-of-turn outcomes, are fed to the feedback system
 * and flushed at once. The battle end clears status bars and feedback before showing the result.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Battle.Flow.Events;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Effect;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Actors;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.FlowEventHandler
{
    /// <summary>
    /// Shows the battle's flow events in the scene: status bars at the start, the speed bars, the
    /// skill animations and their feedback, knockouts, toggled personality skills and the end.
    /// Input is asked for by the maestro, not here.
    /// </summary>
    public class PepeFlowEventHandler : IFlowEventHandler
    {
        private readonly IPrankViewManager _prankViewManager;

        public PepeFlowEventHandler(IPrankViewManager prankViewManager)
        {
            _prankViewManager = prankViewManager;
        }

        public void HandleEvent(PrankModel prankModel, BasePrankFlowEvent flowEvent)
        {
            switch (flowEvent)
            {
                case BattleStartFlowEvent battleStart:
                    _prankViewManager.InitializeAllStatusBars(battleStart.AllCharacters);
                    break;

                case ActionTimerUpdateFlowEvent actionTimerUpdate:
                    // FromValue and ToValue are read at the same index as AllCharacters, so both
                    // need at least as many entries; each character's bar animates from its old to
                    // its new value over the same duration.
                    for (int i = 0; i < actionTimerUpdate.AllCharacters.Count; i++)
                    {
                        _prankViewManager.UpdateCharacterActionTimer(actionTimerUpdate.AllCharacters[i].UniqueId,
                            actionTimerUpdate.FromValue[i], actionTimerUpdate.ToValue[i], actionTimerUpdate.AnimationDuration);
                    }
                    // The busy state is set once for all bars, since they share one duration.
                    _prankViewManager.SetTimedBusyState(actionTimerUpdate.AnimationDuration);
                    break;

                case TurnStartFlowEvent turnStart:
                    _prankViewManager.PingCharacterActionTimer(turnStart.Attacker.UniqueId);
                    break;

                case CharacterSkillPrankFlowEvent characterSkill:
                    ShowSkill(characterSkill);
                    break;

                case CounterPrankFlowEvent counter:
                    // The single counter outcome is wrapped in an array so it takes the same path
                    // as batched outcomes.
                    ShowOutcomes(new BaseEffectOutcome[] { counter.Outcome });
                    break;

                case FlushTurnOutcomesPrankFlowEvent flushTurnOutcomes:
                    ShowOutcomes(flushTurnOutcomes.EffectOutcomesToFlush);
                    break;

                case OutOfTurnOutcomesPrankFlowEvent outOfTurnOutcomes:
                    ShowOutcomes(outOfTurnOutcomes.Outcomes);
                    break;

                case KOPrankFlowEvent knockout:
                    for (int i = 0; i < knockout.Targets.Length; i++)
                    {
                        var sceneObject = _prankViewManager.GetSceneObject(knockout.Targets[i].UniqueId);
                        // Only actors fade out; any other scene object still loses its status bar,
                        // and an id with no scene object is skipped.
                        if (sceneObject is SceneActor actor)
                        {
                            _prankViewManager.PlayFadeOutAnimation(actor);
                        }
                        if (sceneObject != null)
                        {
                            _prankViewManager.RemoveStatusBar(sceneObject);
                        }
                    }
                    break;

                case CharacterToggleSkillFlowEvent toggleSkill:
                    if (toggleSkill.ToggleValue)
                    {
                        _prankViewManager.AddPersonalityBuff(toggleSkill.Owner.UniqueId, toggleSkill.ToggleSkill);
                    }
                    else
                    {
                        _prankViewManager.RemovePersonalityBuff(toggleSkill.Owner.UniqueId, toggleSkill.ToggleSkill);
                    }
                    break;

                case BattleEndFlowEvent battleEnd:
                    // The standing fighters' bars and every fighter's texts go with the battle.
                    _prankViewManager.RemoveAllStatusBars();
                    _prankViewManager.ResetFeedbackSystem();
                    _prankViewManager.ShowEndMatch(battleEnd.EndedBattleInstance, battleEnd.Stars);
                    break;
            }
        }

        /// <summary>
        /// An active skill plays its animation, whose events show the feedback at the right
        /// moments; any other skill shows its outcomes at once.
        /// </summary>
        private void ShowSkill(CharacterSkillPrankFlowEvent characterSkill)
        {
            BaseEffectOutcome[] outcomes = characterSkill.EffectOutcomes ?? new BaseEffectOutcome[0];
            // Non-active skill types skip the animation. A null outcome array counts as empty, so
            // such a skill with no outcomes shows nothing.
            if (characterSkill.UsedSkill.SkillType != ESkillType.Active)
            {
                ShowOutcomes(outcomes);
                return;
            }

            PrankCharacter attacker = characterSkill.Source;
            // Targets exclude null and the attacker itself and are de-duplicated. With the
            // attacker on team A, outcomes on the attacker, B1, B2, teammate A2 and B2 again give
            // targets B1, B2, A2.
            List<PrankCharacter> targets = outcomes.Select(x => x.Target).Where(x => x != null && x != attacker).Distinct().ToList();

            _prankViewManager.SetReactions(outcomes);
            // Reactions and feedbacks are handed over before RunSkill; unlike ShowOutcomes,
            // nothing is flushed here.
            _prankViewManager.ProcessFeedbacks(outcomes);
            // Same-team targets become allies, and other-team targets split by the attacker's
            // NemesisTags. If B1 has a nemesis tag and B2 does not, the example gives AllyIds A2,
            // EnemyIds B2 and NemesisIds B1.
            _prankViewManager.RunSkill(new RunSkillData
            {
                SkillId = characterSkill.UsedSkill.Id,
                AttackerId = attacker.UniqueId,
                DefenderIds = targets.Select(x => x.UniqueId).ToList(),
                AllyIds = targets.Where(x => x.Team == attacker.Team).Select(x => x.UniqueId).ToList(),
                EnemyIds = targets.Where(x => x.Team != attacker.Team && !x.Tags.HasAnyTag(attacker.NemesisTags)).Select(x => x.UniqueId).ToList(),
                NemesisIds = targets.Where(x => x.Team != attacker.Team && x.Tags.HasAnyTag(attacker.NemesisTags)).Select(x => x.UniqueId).ToList()
            });
        }

        private void ShowOutcomes(IList<BaseEffectOutcome> outcomes)
        {
            // Null or empty outcomes return before the feedback system is touched, so nothing is
            // flushed for them.
            if (outcomes == null || outcomes.Count == 0)
            {
                return;
            }

            _prankViewManager.ProcessFeedbacks(outcomes);
            _prankViewManager.FlushFeedbacks();
        }
    }
}
