/*
 * Tag constraint that passes characters whose count of the tag went down.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Condition.Constraint.Outcome {
    public class LosesTagConstraint : TagCountChangeConstraint {

        public LosesTagConstraint(string tag) : base(tag, -1) { }
    }
}
