/*
 * Tag constraint that passes characters whose count of the tag went up.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Condition.Constraint.Outcome {
    public class ReceivesTagConstraint : TagCountChangeConstraint {

        public ReceivesTagConstraint(string tag) : base(tag, 1) { }
    }
}
