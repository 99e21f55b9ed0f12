using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Core.PepePlatform.Facade.Dto;

namespace Branevia.Pepe.Business.UI.CharacterEvolution.Model {
    /// <summary>
    /// Marker message with no payload.
    /// </summary>
    public class EvolutionUpdateMessage {
    }
}
