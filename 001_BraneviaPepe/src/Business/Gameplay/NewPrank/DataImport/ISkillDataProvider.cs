/*
 * Looks up an ISkill by its string skill id.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.DataImport
{
  public interface ISkillDataProvider
  {
    ISkill GetSkill(string skillId);
  }
}
