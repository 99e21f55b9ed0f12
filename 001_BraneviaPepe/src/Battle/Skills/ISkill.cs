/*
 * Describes a skill: its identity and display data, dependency, warmup and cooldown, type,
 * triggers, and an availability flag that MarkNotAvailable turns off; NextSkillId is the only
 * member with a setter.
 */
using System.Collections.Generic;

using Branevia.Pepe.Battle.Skills.Trigger;

namespace Branevia.Pepe.Battle.Skills
{
    public interface ISkill
    {
        string Id { get; }

        string Name { get; }

        string Icon { get; }

        string Animation { get; }

        string Dependency { get; }
        string NextSkillId { get; set; }

        bool Available { get; }

        string ExceptionMessage { get; }

        int Warmup { get; }
        int Cooldown { get; }

        ESkillType SkillType { get; }

        bool InjectedSkill { get; }

        IList<ITrigger> Triggers { get; }

        void MarkNotAvailable();
    }
}
