/*
 * A message that pairs a character's data with a target level, both held in public fields.
 */
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;

namespace Branevia.Pepe.Business.UI.CharacterEvolution {
    public class CharacterEvolvedMessage {
        public CharacterDataInfo Character;
        public int TargetLevel;
    }
}
