/*
 * Declares an empty message class with no fields or members.
 */
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;

namespace Branevia.Pepe.Business.UI.CharacterEvolution.Model {
    public class EvolutionUpdateMessage {
    }
}
