/*
 * Wraps another ISkill and forwards every member to it, so subclasses start from the wrapped
 * skill's data. The NextSkillId setter and MarkNotAvailable write through to the wrapped skill, so
 * anything else holding that skill sees the change.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.StatusEffect.Impl;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Trigger;
using System.Collections.Generic;
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Model
{
    public abstract class BasePrankSkill : ISkill
    {
        private readonly ISkill _skill;
        protected BasePrankSkill(ISkill skill)
        {
            _skill = skill;
        }
        public string Id { get { return _skill.Id; } }
        public string Name { get { return _skill.Name; } }
        public string Icon { get { return _skill.Icon; } }
        public string Animation { get { return _skill.Animation; } }
        public string Dependency { get { return _skill.Dependency; } }
        public string NextSkillId
        {
            get { return _skill.NextSkillId; }
            set { _skill.NextSkillId = value; }
        }
        public int Warmup { get { return _skill.Warmup; } }
        public int Cooldown { get { return _skill.Cooldown; } }
        public bool Available { get { return _skill.Available; } }
        public bool Invisible { get { return _skill.Invisible; } }
        public ESkillType SkillType { get { return _skill.SkillType; } }
        public IList<ITrigger> Triggers { get { return _skill.Triggers; } }
        public void MarkNotAvailable()
        {
            _skill.MarkNotAvailable();
        }
    }
}
