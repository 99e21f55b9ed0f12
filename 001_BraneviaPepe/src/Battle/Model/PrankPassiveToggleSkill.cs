/*
 * Passive skill that copies another toggle skill's condition and keeps an on/off flag, which
 * starts off and changes only through Toggle.
 */
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Condition;
using Branevia.Pepe.Battle.Skills.Effect;
using Branevia.Pepe.Battle.Skills.Trigger;

namespace Branevia.Pepe.Battle.Model {
  public class PrankPassiveToggleSkill : PrankPassiveSkill, IToggleSkill {
    public ICondition Condition { get; private set; }

    public bool IsTurnedOn { get; private set; }

    public PrankPassiveToggleSkill(IToggleSkill other) : base(other){
      Condition = other.Condition;
    }

    public void Toggle(bool toggle) {
      IsTurnedOn = toggle;
    }
  }
}
