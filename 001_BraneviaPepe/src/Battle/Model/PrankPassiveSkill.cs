/*
 * Passive skill type adding nothing beyond the SkillImpl built from an ISkill.
 */
using Branevia.Pepe.Battle.Skills;

namespace Branevia.Pepe.Battle.Model {
  public class PrankPassiveSkill : SkillImpl {
    public PrankPassiveSkill(ISkill skill) : base(skill) {
    }
  }
}
