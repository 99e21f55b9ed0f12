/*
 * Character roles: attacker, defender or support, with None first as the default.
 */
namespace Branevia.Pepe.Battle.Model
{
    public enum ECharacterArchetype
    {
        None,
        Attacker,
        Defender,
        Support
    }
}
