/*
 * Defines a skill parameter whose value is computed from the perpetrator and target characters.
 */
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Parameter
{
    public interface IParameter<out T>
    {
        T Evaluate(PrankCharacter perpetrator, PrankCharacter target);
    }
}
