/*
 * Serializable classes that mirror the nested skill JSON. A file holds a list of skills, and each
 * skill has ids, asset names, a type, cooldown and warmup values, a toggle condition and a list of
 * triggers. Each trigger pairs a condition with a list of effects. All scalar values stay strings
 * here, and no conversion takes place in these classes.
 */
using System;
using System.Collections.Generic;

namespace Branevia.Pepe.Battle.DataImport.Json.Skills
{
    [Serializable]
    public class JsonSkillFile
    {
        public List<JsonSkillData> SkillList;
    }

    [Serializable]
    public class JsonSkillData
    {
        public string SkillId;
        public string PrevUpgradeId;
        public string NextUpgradeId;
        public string AnimationAsset;
        public string IconAsset;
        public string SkillType;
        public string CooldownTurns;
        public string WarmupTurns;
        public ConditionData ToggleCondition;
        public List<TriggerData> TriggerList;
    }

    [Serializable]
    public class ConditionData
    {
        public string Condition;
        public string Subject;
        public string Parameter;
    }

    [Serializable]
    public class TriggerData
    {
        public ConditionData Condition;
        public List<EffectData> EffectList;
    }

    [Serializable]
    public class EffectData
    {
        public string Effect;
        public string Duration;
        public string Parameter;
        public string Power;
        public string Target;
        public string Chance;
        public string FeedbackEvent;
    }
}
