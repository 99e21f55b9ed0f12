/*
 * Empty message announcing a finished evolution; the evolution screen refetches progress when it
 * arrives.
 */
namespace Branevia.Pepe.Business.UI.CharacterEvolution.Model
{
    public class OnFinishCharacterEvolutionMessage
    {
        
    }
}
