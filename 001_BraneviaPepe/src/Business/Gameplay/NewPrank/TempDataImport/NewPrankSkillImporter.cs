/*
 * Builds every skill from a JSON text asset under Resources when constructed, keeping them in a
 * dictionary keyed by skill id. Each JSON child is one row: a skill type, a condition and up to
 * four effect slots, which become a single trigger. Rows that repeat an id add another trigger to
 * the first row's skill; name, assets, warmup, cooldown, dependency and type come from the first
 * row only. A row that fails to parse still adds a trigger, with an always-false condition and no
 * effects, and marks the skill not available. After all rows are read, each dependency sets
 * NextSkillId on the skill it names.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Condition;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Trigger;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Trigger.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.TempDataImport.Factories;

using Cymetec_SimpleJSON;

using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.TempDataImport
{
    public class NewPrankSkillImporter
    {
        #region Constants

        /// <summary>
        /// Resources path without a file extension, as Resources.Load expects.
        /// </summary>
        private const string _dataPath = "temp_new_prank_data/temp_abilities";

        #endregion Constants

        #region Getters

        /// <summary>
        /// A live view of the dictionary keys, one per distinct skillId.
        /// </summary>
        public IEnumerable<string> LoadedSkills
        {
            get { return _skillDictionary.Keys; }
        }

        #endregion Getters

        #region Private Members

        /// <summary>
        /// Uses the default comparer, so ids are matched with case counting.
        /// </summary>
        private readonly Dictionary<string, ISkill> _skillDictionary;

        #endregion Private Members

        #region Public Methods

        /// <summary>
        /// All loading happens here; if the asset is missing, Resources.Load returns null and
        /// reading its text throws, so construction fails.
        /// </summary>
        public NewPrankSkillImporter()
        {
            _skillDictionary = new Dictionary<string, ISkill>();

            TextAsset jsonDataAsset = Resources.Load<TextAsset>(_dataPath);
            List<string> errorList = new List<string>();

            JSONNode rootNode = JSON.Parse(jsonDataAsset.text);

            foreach (JSONNode skillNode in rootNode.Childs)
            {
                string id = (string) skillNode["skillId"];

                bool shouldMarkAsNotAvailable = false;
                ICondition condition;
                List<IEffect> effectList = new List<IEffect>();
                bool isInvisible;
                ESkillType skillType;

                try
                {
                    // Parsed first, so a bad type skips the condition and every effect slot of the
                    // row.
                    skillType = ParseSkillType((string) skillNode["type"], out isInvisible);
                    condition = ParseCondition((string) skillNode["condition"], (string) skillNode["conditionSubject"], (string) skillNode["conditionParameter"]);

                    // Slot n reads "effect" + n for the name and "e" + n for the rest; slot 2
                    // reads effect2, e2Duration, e2Parameter, e2Power, e2Target, e2Chance and
                    // e2FeedbackEvent.
                    for (int effectIndex = 1; effectIndex <= 4; effectIndex++)
                    {
                        string effectRoot = "e" + effectIndex;
                        string effectNameKey = "effect" + effectIndex;
                        string durationKey = effectRoot + "Duration";
                        string parameterKey = effectRoot + "Parameter";
                        string powerKey = effectRoot + "Power";
                        string targetKey = effectRoot + "Target";
                        string chanceKey = effectRoot + "Chance";
                        string feedbackIdKey = effectRoot + "FeedbackEvent";

                        IEffect effect = ParseEffect((string) skillNode[effectNameKey], (string) skillNode[durationKey], (string) skillNode[parameterKey], (string) skillNode[powerKey], (string) skillNode[targetKey],
                            (string) skillNode[chanceKey], (string) skillNode[feedbackIdKey]);

                        // Empty or "none" slots come back null and are dropped, so the later slots
                        // close up; effects keep their slot order.
                        if (effect != null)
                        {
                            effectList.Add(effect);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Messages take the form "For skill <id>: <exception message>".
                    errorList.Add(string.Format("For skill {0}: {1}", id, e.Message));

                    condition = NewPrankConditionFactory.AlwaysFalseCondition;
                    shouldMarkAsNotAvailable = true;
                    isInvisible = false;
                    skillType = ESkillType.OnTap;
                    // Clearing is needed because slots before the failing one may already have
                    // added effects.
                    effectList.Clear();
                }

                ISkill skill;

                // For a repeated id, this row's type, assets and timing are ignored and only its
                // trigger is kept.
                if (_skillDictionary.TryGetValue(id, out skill))
                {
                    skill.Triggers.Add(new GenericTrigger(condition, effectList));
                }
                else
                {
                    // Read from skillId as well, so the name always equals the id.
                    string name = (string) skillNode["skillId"];
                    string iconAsset = (string) skillNode["iconAsset"];
                    string animationAsset = (string) skillNode["animationAsset"];
                    int warmup = skillNode["warmupTurns"].AsInt;
                    int cooldown = skillNode["cooldownTurns"].AsInt;
                    string dependency = (string) skillNode["dependency"];

                    // The empty check comes first, so a missing dependency never reaches Equals;
                    // "none" in any case becomes null.
                    if (!string.IsNullOrEmpty(dependency) && dependency.Equals("none", StringComparison.OrdinalIgnoreCase))
                    {
                        dependency = null;
                    }

                    List<ITrigger> triggerList = new List<ITrigger>()
                    {
                        new GenericTrigger(condition, effectList)
                    };

                    skill = new GenericSkill(id, name, iconAsset, animationAsset, dependency, warmup, cooldown, skillType, triggerList, isInvisible);
                    _skillDictionary.Add(id, skill);
                }

                // Acts on the shared skill, so a failed later row with an existing id makes the
                // whole skill not available.
                if (shouldMarkAsNotAvailable)
                {
                    skill.MarkNotAvailable();
                }
            }

            // Runs after all rows so that a dependency may name a skill defined later in the file.
            // The indexer throws KeyNotFoundException if the named id was never loaded, and this
            // loop is outside the per-row try. Setting NextSkillId changes a value, not the
            // dictionary, so enumeration stays valid.
            foreach (KeyValuePair<string, ISkill> kvp in _skillDictionary)
            {
                if (!string.IsNullOrEmpty(kvp.Value.Dependency))
                {
                    _skillDictionary[kvp.Value.Dependency].NextSkillId = kvp.Value.Id;
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown id; a null id throws ArgumentNullException from the
        /// dictionary.
        /// </summary>
        public ISkill GetSkill(string skillId)
        {
            ISkill skill;

            if (_skillDictionary.TryGetValue(skillId, out skill))
            {
                return skill;
            }

            return null;
        }

        #endregion Public Methods

        /// <summary>
        /// "invisible" is treated as passive with the flag set, so both "passive" and "invisible"
        /// return Passive. All matches ignore case and nothing is trimmed.
        /// </summary>
        private static ESkillType ParseSkillType(string skillType, out bool isInvisible)
        {
            if (string.IsNullOrEmpty(skillType))
            {
                throw new ArgumentException("Skill type cannot be empty.");
            }

            isInvisible = string.Equals(skillType, "invisible", StringComparison.OrdinalIgnoreCase);

            if (string.Equals(skillType, "passive", StringComparison.OrdinalIgnoreCase) || isInvisible)
            {
                return ESkillType.Passive;
            }

            if (string.Equals(skillType, "on tap", StringComparison.OrdinalIgnoreCase))
            {
                return ESkillType.OnTap;
            }

            if (string.Equals(skillType, "none", StringComparison.OrdinalIgnoreCase))
            {
                return ESkillType.None;
            }

            throw new ArgumentException("Invalid skill type: " + skillType);
        }

        private static ICondition ParseCondition(string conditionContent, string conditionSubjectContent, string conditionParameterContent)
        {
            // Unlike the effect name check, this trims before comparing, so " None " also gives
            // the always-true condition.
            if (string.IsNullOrEmpty(conditionContent) || conditionContent.Trim().Equals("none", StringComparison.OrdinalIgnoreCase))
            {
                return NewPrankConditionFactory.AlwaysTrueCondition;
            }

            return NewPrankConditionFactory.CreateCondition(conditionContent, conditionSubjectContent, conditionParameterContent);
        }

        /// <summary>
        /// The parameter comes third here but sixth in CreateEffect, and chance moves from sixth to
        /// third; keep this mapping in step with CreateEffect.
        /// </summary>
        private static IEffect ParseEffect(string effectName, string durationContent, string parameterContent, string powerContent, string targetContent, string chanceContent, string feedbackStepContent)
        {
            return NewPrankEffectFactory.CreateEffect(effectName, durationContent, chanceContent, powerContent, targetContent, parameterContent, feedbackStepContent);
        }
    }
}
