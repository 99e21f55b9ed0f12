/*
 * Skill categories, including the personality kinds and injectable skills; None is the default.
 */
namespace Branevia.Pepe.Battle.Skills
{
    public enum ESkillType
    {
        None,
        Active,
        Passive,
        Invisible,
        Rivalry,
        Friendship,
        Nemesis,
        Injectable,
    }
}
