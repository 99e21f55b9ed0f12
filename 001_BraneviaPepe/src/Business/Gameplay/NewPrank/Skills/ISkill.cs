/*
 * Describes a skill with identity and display strings, triggers, warmup and cooldown counts, a
 * type and flags. NextSkillId is its only settable property, and MarkNotAvailable is the only
 * other member that can change a skill.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Trigger;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills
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
		bool Invisible { get; }
		IList<ITrigger> Triggers { get; }
		int Warmup { get; }
		int Cooldown { get; }
		ESkillType SkillType { get; }

		void MarkNotAvailable();

	}
}
