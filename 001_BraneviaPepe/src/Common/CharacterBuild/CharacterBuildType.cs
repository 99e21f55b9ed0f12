/*
 * The contexts a character is built for: city builder, prank or gacha.
 */
namespace Branevia.Pepe.Common.CharacterBuild
{
    public enum CharacterBuildType
    {
        CityBuilder,
        Prank,
        Gacha
    }
}
