/*
 * Reports that an owner's toggle skill was switched to ToggleValue. The properties have private
 * setters and are assigned only in the constructor, so listeners see a fixed record.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills;

namespace Branevia.Pepe.Battle.Flow.Events
{
    public class CharacterToggleSkillFlowEvent : BasePrankFlowEvent
    {
        public CharacterToggleSkillFlowEvent(PrankCharacter owner, IToggleSkill toggleSkill, bool toggleValue)
        {
            ToggleSkill = toggleSkill;
            ToggleValue = toggleValue;
            Owner = owner;
        }
        
        public IToggleSkill ToggleSkill { get; private set; }

        public bool ToggleValue { get; private set; }
        
        public PrankCharacter Owner { get; private set; }
    }
}
