/*
 * Turns battle flow events into readable text and passes each finished message to a replaceable
 * output delegate. LogEvent is the entry point: it returns at once for NoLog, and otherwise tests
 * each LogItems flag together with the event's runtime type before calling the matching private
 * formatter. Each formatter builds its message in its own StringBuilder and passes it to Log,
 * which calls LogMethod only when it is not null. The action-timer and state-change formatters
 * split characters into a left and a right team line; the state-change formatter reads the teams
 * from the PrankModel passed into LogEvent.
 */
using System;
using System.Text;
using Branevia.Pepe.Battle.Flow;
using Branevia.Pepe.Battle.Flow.Events;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect;

namespace Branevia.Pepe.Battle
{
    /// <summary>
    /// LogMethod and LogItems are public fields read on every LogEvent call, so a change applies
    /// from the next event on.
    /// </summary>
    public class BattleLogger
    {
        //--------------------------------------------------------------------------------------------------------------
        // Members:
        //--------------------------------------------------------------------------------------------------------------
        public BattleLogMethod LogMethod;
        /// <summary>
        /// Used as a bit set: each check in LogEvent masks out one flag, so several categories can
        /// be switched on together.
        /// </summary>
        public BattleLogItems LogItems;
        
        public BattleLogger()
        {
            // Output goes to the console by default; setting LogMethod to null silences all
            // output, because Log invokes it through a null-conditional call.
            LogMethod = Console.WriteLine;
        }

        private void Log(string message)
        {
            LogMethod?.Invoke(message);
        }
        
        /// <summary>
        /// The checks are independent ifs rather than else-ifs, so an event matching more than one
        /// flag-and-type pair would be written once for each match.
        /// </summary>
        internal void LogEvent(PrankModel prankModel, BasePrankFlowEvent flowEvent)
        {
            // Compared by equality, so this early exit happens only when no bit at all is set.
            if (LogItems == BattleLogItems.NoLog)
            {
                return;
            }

            // Both the flag and the type pattern must hold; the pattern also binds the typed
            // variable that the formatter receives.
            if ((LogItems & BattleLogItems.BattleStart) != 0 && flowEvent is BattleStartFlowEvent battleStartFlowEvent)
            {
                LogBattleStart(battleStartFlowEvent);
            }
            
            if ((LogItems & BattleLogItems.KO) != 0 && flowEvent is KOPrankFlowEvent koPrankFlowEvent)
            {
                LogKO(koPrankFlowEvent);
            }
            
            if ((LogItems & BattleLogItems.TurnStart) != 0 && flowEvent is TurnStartFlowEvent turnStartFlowEvent)
            {
                LogTurnStart(turnStartFlowEvent);
            }

            if ((LogItems & BattleLogItems.StateChange) != 0 && flowEvent is StateChangePrankFlowEvent stateChangePrankFlowEvent)
            {
                LogStateChange(prankModel, stateChangePrankFlowEvent);
            }
            
            if ((LogItems & BattleLogItems.ActionTimerUpdate) != 0 && flowEvent is ActionTimerUpdateFlowEvent actionTimerUpdateFlowEvent)
            {
                LogActionTimer(actionTimerUpdateFlowEvent);
            }

            if ((LogItems & BattleLogItems.PassiveSkillToggle) != 0 && flowEvent is CharacterToggleSkillFlowEvent skillToggleFlowEvent)
            {
                LogCharacterToggleSkill(skillToggleFlowEvent);
            }
            
            if ((LogItems & BattleLogItems.SkillExecution) != 0 && flowEvent is CharacterSkillPrankFlowEvent abilityPrankFlowEvent)
            {
                LogCharacterSkill(abilityPrankFlowEvent);
            }
            
            if ((LogItems & BattleLogItems.OutOfTurnOutcomes) != 0 && flowEvent is OutOfTurnOutcomesPrankFlowEvent effectEndedFlowEvent)
            {
                LogOutOfTurnOutcomes(effectEndedFlowEvent);
            }
        }

        /// <summary>
        /// Writes one line in the form "[CharacterToggleSkillFlowEvent] &lt;owner id&gt; ON -&gt;
        /// &lt;skill name&gt;", with OFF when ToggleValue is false.
        /// </summary>
        private void LogCharacterToggleSkill(CharacterToggleSkillFlowEvent skillToggleFlowEvent)
        {
            var stringBuilder = new StringBuilder();

            stringBuilder
                .Append("[CharacterToggleSkillFlowEvent] ")
                .Append(skillToggleFlowEvent.Owner.UniqueId).Append(" ")
                .Append(skillToggleFlowEvent.ToggleValue ? "ON" : "OFF")
                .Append(" -> ")
                .Append(skillToggleFlowEvent.ToggleSkill.Name);

            Log(stringBuilder.ToString());
        }
        
        private void LogOutOfTurnOutcomes(OutOfTurnOutcomesPrankFlowEvent effectEndedFlowEvent)
        {
            var stringBuilder = new StringBuilder();

            stringBuilder.Append("[OutOfTurnOutcomesPrankFlowEvent]");
            
            var outcomes = effectEndedFlowEvent.Outcomes;
            // A null Outcomes array logs only the header; otherwise each outcome goes on its own
            // line.
            if (outcomes != null)
            {
                stringBuilder.Append("\n");
                for (var i = 0; i < outcomes.Length; i++)
                {
                    // Each outcome is prefixed with "!" and written through its own ToString.
                    stringBuilder.Append("!").Append(outcomes[i]).Append("\n");
                }
            }

            Log(stringBuilder.ToString());
        }

        /// <summary>
        /// The header holds the source id, the skill type in lower case in parentheses, and the
        /// skill id; each effect outcome then follows on a line of its own.
        /// </summary>
        private void LogCharacterSkill(CharacterSkillPrankFlowEvent abilityPrankFlowEvent)
        {
            var stringBuilder = new StringBuilder();

            stringBuilder
                .Append("[CharacterSkillPrankFlowEvent] ")
                .Append(abilityPrankFlowEvent.Source.UniqueId).Append(" (")
                .Append(abilityPrankFlowEvent.UsedSkill.SkillType.ToString().ToLowerInvariant()).Append(") ")
                .Append(abilityPrankFlowEvent.UsedSkill.Id);

            var effectOutcomes = abilityPrankFlowEvent.EffectOutcomes;
            if (effectOutcomes != null)
            {
                stringBuilder.Append("\n");
                for (var i = 0; i < effectOutcomes.Length; i++)
                {
                    stringBuilder.Append(effectOutcomes[i]).Append("\n");
                }
            }

            Log(stringBuilder.ToString());
        }

        private void LogActionTimer(ActionTimerUpdateFlowEvent actionTimerUpdateFlowEvent)
        {
            var stringBuilder = new StringBuilder();

            stringBuilder.Append("[ActionTimerUpdateFlowEvent] (legend: unique_id ((speed) fromTurnTimer -> toTurnTimer)");


            // Formats one character entry; a turn-owner candidate is wrapped in asterisks, e.g.
            // "*c1 ((12) 80 -> 100)*", where 12 is the current speed.
            var getLogString = new Action<LogTimerData>(x =>
            {
                x.StringBuilder
                    .Append(x.IsTurnOwnerCandidate ? "*" : string.Empty)
                    .Append(x.Character.UniqueId)
                    .Append(" ((").Append(x.Character.Stats.Speed.CurrentValue).Append(") ")
                    .Append(x.FromValue)
                    .Append(" -> ")
                    .Append(x.ToValue)
                    .Append(")")
                    .Append(x.IsTurnOwnerCandidate ? "*" : string.Empty);
            });

            // Makes sure "Right Team:" is written only once, at the first Team2 character. "Left
            // Team:" appears only when the first character is in Team1. For example, [A(Team1),
            // B(Team1), C(Team2)] gives "Left Team: A | B" and "Right Team: C".
            var logRightTeamSplit = false;
            var characters = actionTimerUpdateFlowEvent.AllCharacters;
            if (characters.Count > 0 && characters[0].Team == EPrankTeam.Team1)
            {
                stringBuilder.Append("\nLeft Team: ");
            }

            for (var i = 0; i < characters.Count; i++)
            {
                var currentCharacter = characters[i];
                // When FromValue is null, "??" is shown instead. Both arrays are indexed by the
                // same position as AllCharacters, so they must line up with it.
                var fromValue = actionTimerUpdateFlowEvent.FromValue == null ? "??" : actionTimerUpdateFlowEvent.FromValue[i].ToString();
                var toValue = actionTimerUpdateFlowEvent.ToValue[i].ToString();

                if (!logRightTeamSplit && currentCharacter.Team == EPrankTeam.Team2)
                {
                    logRightTeamSplit = true;
                    stringBuilder.Append("\nRight Team: ");
                }

                // A character counts as a turn-owner candidate when its new timer is at least
                // PrankModel.MaxActionTimer.
                getLogString.Invoke(new LogTimerData(currentCharacter, fromValue, toValue, actionTimerUpdateFlowEvent.ToValue[i] >= PrankModel.MaxActionTimer, stringBuilder));
                // A separator is written only between neighbours of the same team, so none appears
                // before the team switch or after the last entry.
                if (i + 1 < characters.Count && characters[i].Team == characters[i + 1].Team)
                {
                    stringBuilder.Append(" | ");
                }
            }

            stringBuilder.Append("\n");

            Log(stringBuilder.ToString());
        }

        /// <summary>
        /// The from/to states are always written; team health is added only when the new state is
        /// TurnStart or BattleEnd.
        /// </summary>
        private void LogStateChange(PrankModel prankModel, StateChangePrankFlowEvent stateChangePrankFlowEvent)
        {
            var stringBuilder = new StringBuilder();

            stringBuilder
                .Append("[StateChangePrankFlowEvent] (").Append(stateChangePrankFlowEvent.FromState)
                .Append(") -> (").Append(stateChangePrankFlowEvent.ToState).Append(")");

            if (stateChangePrankFlowEvent.ToState == EPrankFlowState.TurnStart ||
                stateChangePrankFlowEvent.ToState == EPrankFlowState.BattleEnd)
            {
                var getLogString = new Action<PrankCharacter, StringBuilder>((c, s) =>
                {
                    // Health is shown as current/base, e.g. "c1 (40/100)".
                    s.Append(c.UniqueId)
                        .Append(" (").Append(c.Stats.Health.CurrentValue)
                        .Append("/").Append(c.Stats.Health.BaseValue).Append(")");
                });

                stringBuilder.Append("\nLeft Team: ");
                // Index 0 of each team is read before its loop, so both teams must hold at least
                // one character when this branch runs. Later members follow, each after " | ".
                getLogString.Invoke(prankModel.Team1[0], stringBuilder);

                for (var i = 1; i < prankModel.Team1.Count; ++i)
                {
                    stringBuilder.Append(" | ");
                    getLogString.Invoke(prankModel.Team1[i], stringBuilder);
                }

                stringBuilder.Append("\nRight Team: ");
                getLogString.Invoke(prankModel.Team2[0], stringBuilder);

                for (var i = 1; i < prankModel.Team2.Count; ++i)
                {
                    stringBuilder.Append(" | ");
                    getLogString.Invoke(prankModel.Team2[i], stringBuilder);
                }

                stringBuilder.Append("\n");
            }

            Log(stringBuilder.ToString());
        }

        private void LogTurnStart(TurnStartFlowEvent turnStartFlowEvent)
        {
            var stringBuilder = new StringBuilder();

            stringBuilder.Append("[TurnStartFlowEvent] Turn owner: ").Append(turnStartFlowEvent.Attacker.UniqueId);
            // An attacker that is not valid is still named as turn owner but is marked " - WILL
            // NOT ACT".
            if (!turnStartFlowEvent.IsValidAttacker)
            {
                stringBuilder.Append(" - WILL NOT ACT");
            }

            Log(stringBuilder.ToString());
        }

        private void LogKO(KOPrankFlowEvent koPrankFlowEvent)
        {
            var stringBuilder = new StringBuilder();

            stringBuilder.Append("[KOPrankFlowEvent] KO => ");

            // Targets[0] is read before the loop, so a KO event needs at least one target; further
            // targets are separated by "; ".
            stringBuilder.Append(koPrankFlowEvent.Targets[0].UniqueId);
            for (var i = 1; i < koPrankFlowEvent.Targets.Length; i++)
            {
                stringBuilder.Append("; ").Append(koPrankFlowEvent.Targets[i].UniqueId);
            }

            Log(stringBuilder.ToString());
        }

        private void LogBattleStart(BattleStartFlowEvent battleStartFlowEvent)
        {
            var stringBuilder = new StringBuilder();

            // The header is followed by the CharacterLog text that the event already carries.
            stringBuilder.Append("[BattleStartFlowEvent]\n").Append(battleStartFlowEvent.CharacterLog);

            Log(stringBuilder.ToString());
        }

        /// <summary>
        /// Bundles the arguments for one character entry of the timer lambda, including the shared
        /// StringBuilder that the lambda appends to.
        /// </summary>
        private struct LogTimerData
        {
            public readonly PrankCharacter Character;
            public readonly string FromValue;
            public readonly string ToValue;
            public readonly bool IsTurnOwnerCandidate;
            public readonly StringBuilder StringBuilder;

            public LogTimerData(PrankCharacter character, string fromValue, string toValue, bool isTurnOwnerCandidate, StringBuilder stringBuilder)
            {
                Character = character;
                FromValue = fromValue;
                ToValue = toValue;
                IsTurnOwnerCandidate = isTurnOwnerCandidate;
                StringBuilder = stringBuilder;
            }
        }
    }
}
