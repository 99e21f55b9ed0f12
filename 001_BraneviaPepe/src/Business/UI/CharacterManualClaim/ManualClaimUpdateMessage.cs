/*
 * An internal message that carries the CharacterDataInfo of one character for manual claim
 * updates.
 */
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;

namespace Branevia.Pepe.Business.UI.CharacterManualClaim
{
    internal struct ManualClaimUpdateMessage
    {
        public CharacterDataInfo Character;
    }
}
