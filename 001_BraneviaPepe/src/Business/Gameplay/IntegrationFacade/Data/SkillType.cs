/*
 * Skill categories Prank, Comeback and Passive; Prank is the zero default.
 */
namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data
{
  public enum SkillType
  {
    Prank,
    Comeback,
    Passive
  }
}
