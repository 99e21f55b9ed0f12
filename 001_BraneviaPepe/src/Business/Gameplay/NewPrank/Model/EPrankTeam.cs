/*
 * Two teams with explicit values 0 and 1; the default value is Team1, not Undefined.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Model
{
  public enum EPrankTeam
  {
    Undefined = -1,
    Team1 = 0,
    Team2 = 1,
  }
}
