/*
 * Value-type message carrying a selected CharacterSkillModel as Skill.
 */
using Branevia.Pepe.Business.UI.CharacterStats.Model;

namespace Branevia.Pepe.Business.UI.UIMessages
{
    public struct SkillSelectedMessage
    {


        public CharacterSkillModel Skill { get; set; }

    }
}
