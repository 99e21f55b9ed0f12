/*
 * A range stat fixed to 0 to 1; its Clone returns a PercentStat with every bonus and value copied.
 */
namespace Branevia.Pepe.Battle.Model.Stat {
  public class PercentStat : FloatRangeStat {
    public PercentStat(float initialValue) 
      : base(initialValue, 0f, 1f) {
    }

    private PercentStat(FloatRangeStat other)
      : base(other) {
    }

    public new PercentStat Clone() {
      return new PercentStat(this);
    }
  }
}
