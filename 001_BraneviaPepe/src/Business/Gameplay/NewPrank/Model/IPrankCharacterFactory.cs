/*
 * Builds a PrankCharacter for a team from a character id, quality, level and evolution level.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Model
{
  public interface IPrankCharacterFactory
  {
    PrankCharacter CreateCharacter(EPrankTeam team, string characterId, int quality, int level, int evoLevel);
  }
}
