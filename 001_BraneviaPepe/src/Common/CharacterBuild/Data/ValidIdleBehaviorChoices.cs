/*
 * Two sets of idle choices; IdleBehaviorChoices puts None and RandomBehavior first, so GoIdle is 0
 * in one set and 2 in the other.
 */
namespace Branevia.Pepe.Common.CharacterBuild.Data
{
    public enum ValidBehaviorChoices
    {
        GoIdle,
        GoSpecialIdle,
        GoRandomPlace,
    }

    public enum IdleBehaviorChoices
    {
        None,
        RandomBehavior,
        GoIdle,
        GoSpecialIdle,
        GoRandomPlace
    }
}
