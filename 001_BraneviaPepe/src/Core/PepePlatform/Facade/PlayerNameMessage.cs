/*
 * Declares an empty message type with no fields.
 */
namespace Branevia.Pepe.Core.PepePlatform.Facade {
    public class PlayerNameMessage {
    }
}
