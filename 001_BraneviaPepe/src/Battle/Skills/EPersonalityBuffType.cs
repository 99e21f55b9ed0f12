/*
 * Personality buff kinds; None is -1, so Rivalry starts at 0.
 */
namespace Branevia.Pepe.Battle.Skills
{
    public enum EPersonalityBuffType
    {
        None = -1,
        Rivalry,
        Friendship,
        Nemesis,
    }
}
