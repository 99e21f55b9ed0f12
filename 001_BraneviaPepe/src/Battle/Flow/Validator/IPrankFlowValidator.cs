/*
 * Reports through a single flag whether the battle is over.
 */
namespace Branevia.Pepe.Battle.Flow.Validator
{
    public interface IPrankFlowValidator
    {
        bool IsBattleOver { get; }
    }
}
