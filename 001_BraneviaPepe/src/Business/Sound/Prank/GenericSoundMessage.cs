/*
 * A message payload that names a sound only by a string identifier.
 */
namespace Branevia.Pepe.Business.Sound.Prank
{
    public struct GenericSoundMessage
    {
        public string Identifier;
    }
}
