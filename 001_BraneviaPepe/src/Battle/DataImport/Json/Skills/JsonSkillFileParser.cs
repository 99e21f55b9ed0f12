/*
 * Turns skill definitions from JSON into ISkill objects for battle. A JSON string is first
 * deserialized through the supplied IJsonParser into a JsonSkillFile. Each entry then goes through
 * ParseSkill, which reads the type, warmup and cooldown and builds one TriggerImpl per trigger
 * from a condition made by the condition factory and effects made by the effect factory. It
 * returns a ToggleSkill when a toggle condition is set and a SkillImpl otherwise. Any exception
 * during that build yields a placeholder skill that is marked not available and carries the error
 * text, so one bad entry does not stop the rest of the file.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Battle.DataImport.Factories;
using Branevia.Pepe.Battle.DataImport.Parsers;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Condition;
using Branevia.Pepe.Battle.Skills.Effect;
using Branevia.Pepe.Battle.Skills.Trigger;
using Branevia.Pepe.Battle.Skills.Trigger.Model;

namespace Branevia.Pepe.Battle.DataImport.Json.Skills
{
    public static class JsonSkillFileParser
    {
        /// <summary>
        /// Created once in the static constructor and shared by every call; it turns the skill type
        /// text into an ESkillType.
        /// </summary>
        private static readonly NewPrankSkillTypeParser _skillTypeParser;

        static JsonSkillFileParser()
        {
            _skillTypeParser = new NewPrankSkillTypeParser();
        }

        public static void ParseFile(string json, IJsonParser jsonParser, List<ISkill> skills)
        {
            JsonSkillFile jsonSkillFile = jsonParser.FromJson<JsonSkillFile>(json);
            ParseFile(jsonSkillFile, skills);
        }

        /// <summary>
        /// Appends to the caller's list rather than replacing it, in the order of SkillList;
        /// entries that come back null (a null entry or one with no SkillId) are skipped with a
        /// message on standard error.
        /// </summary>
        public static void ParseFile(JsonSkillFile jsonSkillFile, List<ISkill> skills)
        {
            int skillCount = jsonSkillFile.SkillList.Count;

            for (int i = 0; i < skillCount; i++)
            {
                JsonSkillData jsonSkillData = jsonSkillFile.SkillList[i];
                ISkill skill = ParseSkill(jsonSkillData);
                if (skill == null)
                {
                    Console.Error.Write("[JsonSkillFileParser::ParseFile] Trying to parse an empty skill file.");
                    continue;
                }
                skills.Add(skill);
            }
        }

        public static ISkill ParseSkill(JsonSkillData jsonSkillData)
        {
            // Only this early exit returns null; every other failure is turned into an unavailable
            // skill in the catch below.
            if (jsonSkillData == null || string.IsNullOrEmpty(jsonSkillData.SkillId)) return null;
            string id = jsonSkillData.SkillId;
            string skillName = jsonSkillData.SkillId;
            string iconPath = jsonSkillData.IconAsset;
            string animationPath = jsonSkillData.AnimationAsset;
            string prevSkillId = jsonSkillData.PrevUpgradeId;
            string nextSkillId = jsonSkillData.NextUpgradeId;
            try
            {
                ESkillType skillType = _skillTypeParser.Parse(jsonSkillData.SkillType);
                int warmup;
                int cooldown;
                // A missing or non-numeric value leaves the count at 0, since TryParse sets its
                // out value to zero on failure.
                int.TryParse(jsonSkillData.WarmupTurns, out warmup);
                int.TryParse(jsonSkillData.CooldownTurns, out cooldown);

                //Parsing triggers
                ITrigger[] triggers = new ITrigger[jsonSkillData.TriggerList.Count];

                for (int i = 0; i < jsonSkillData.TriggerList.Count; i++)
                {
                    TriggerData triggerData = jsonSkillData.TriggerList[i];
                    // Only the first trigger may hold a condition containing "while"; one in a
                    // later trigger throws, and the catch below turns the whole skill into an
                    // unavailable one.
                    if (i != 0 && triggerData.Condition.Condition.Contains("while"))
                    {
                        throw new ArgumentException("Toggle condition not in parent trigger");
                    }
                    ICondition condition = GetCondition(triggerData.Condition);
                    BaseEffect[] effects = new BaseEffect[triggerData.EffectList.Count];

                    for(int j = 0; j < triggerData.EffectList.Count; j++)
                    {
                        // Each effect is given its trigger's condition text as well as its own
                        // data.
                        BaseEffect effect = GetEffect(triggerData.Condition.Condition, triggerData.EffectList[j]);
                        if(effect != null)
                        {
                            effects[j] = effect;
                        }
                    }

                    triggers[i] = new TriggerImpl(condition, effects);
                }

                ISkill skill;
                // A null ToggleCondition throws here and ends in the catch; an empty condition
                // text selects a plain SkillImpl.
                if (string.IsNullOrEmpty(jsonSkillData.ToggleCondition.Condition))
                {
                    skill = new SkillImpl(id, skillName, iconPath, animationPath, prevSkillId, nextSkillId, warmup, cooldown,
                        skillType, triggers);
                }
                else
                {
                    ICondition toggleCondition = GetCondition(jsonSkillData.ToggleCondition);
                    skill = new ToggleSkill(id, skillName, iconPath, animationPath, prevSkillId, nextSkillId, warmup, cooldown,
                        skillType, toggleCondition, triggers);
                }

                return skill;
            }
            catch (Exception ex)
            {
                // If there is an error in parsing, we return an unavailable skill so there is space to display it.
                SkillImpl invalidSkill = new SkillImpl(id, skillName, iconPath, animationPath, prevSkillId, nextSkillId, 0, 0,
                    ESkillType.Active, new ITrigger[0]);
                invalidSkill.ExceptionMessage = ex.Message + "\n-- (exception stack trace) --\n" + ex.StackTrace + "\n--";
                invalidSkill.MarkNotAvailable();
                return invalidSkill;
            }
        }

        private static ICondition GetCondition(ConditionData conditionData)
        {
            ICondition condition = NewPrankConditionFactory.CreateCondition(
                conditionData.Condition, conditionData.Subject, conditionData.Parameter);

            return condition;
        }

        private static BaseEffect GetEffect(string condition, EffectData effectData)
        {
            BaseEffect effect = NewPrankEffectFactory.CreateEffect(condition, effectData.Effect, effectData.Duration, effectData.Chance,
                effectData.Power, effectData.Target, effectData.Parameter, effectData.FeedbackEvent); 
            return effect;
        }
    }
}
