/*
 * Counter skill, the character using it and its target, returned by the counter validator and run
 * in order by PrankStrategy.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Validator
{
    public struct CounterSkillData
    {
        /// <summary>
        /// this() zero-initializes the struct so that the auto-property setters may be called.
        /// </summary>
        public CounterSkillData(ISkill skill, PrankCharacter owner, PrankCharacter target) : this()
        {
            Skill = skill;
            Owner = owner;
            Target = target;
        }

        public PrankCharacter Owner { get; private set; }
        public PrankCharacter Target { get; private set; }
        public ISkill Skill { get; private set; }
    }
}
