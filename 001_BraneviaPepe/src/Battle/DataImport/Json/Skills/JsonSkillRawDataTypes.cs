/*
 * Flat serializable row for raw skill data: character reference, ids, text, type, timing, one
 * condition and four numbered effect groups, all stored as strings. Field names are lower camel
 * case, unlike the PascalCase fields of JsonSkillData, so a serializer that maps by field name
 * reads different keys for each shape. Nothing here converts a raw row into the nested form.
 */
using System;
using System.Collections.Generic;

namespace Branevia.Pepe.Battle.DataImport.Json.Skills
{
    [Serializable]
    public class RawJsonSkillFile
    {
        public List<RawJsonSkillData> SkillDataList;
    }

    [Serializable]
    public class RawJsonSkillData
    {
        public string refCharacter;

        public string skillId;

        public string dependency;

        public string nextSkillId;

        public string animationAsset;

        public string iconAsset;

        public string name;

        public string description;

        public string upgradeDescription;

        public string type;

        public string cooldownTurns;

        public string warmupTurns;

        public string condition;

        public string conditionSubject;

        public string conditionParameter;

        /// <summary>
        /// Each of the four groups repeats the same seven fields (effect, duration, parameter,
        /// power, target, chance, feedback event), matching the fields of EffectData.
        /// </summary>
        public string effect1;

        public string e1Duration;

        public string e1Parameter;

        public string e1Power;

        public string e1Target;

        public string e1Chance;

        public string e1FeedbackEvent;

        public string effect2;

        public string e2Duration;

        public string e2Parameter;

        public string e2Power;

        public string e2Target;

        public string e2Chance;

        public string e2FeedbackEvent;

        public string effect3;

        public string e3Duration;

        public string e3Parameter;

        public string e3Power;

        public string e3Target;

        public string e3Chance;

        public string e3FeedbackEvent;

        public string effect4;

        public string e4Duration;

        public string e4Parameter;

        public string e4Power;

        public string e4Target;

        public string e4Chance;

        public string e4FeedbackEvent;
    }
}
