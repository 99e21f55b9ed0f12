/*
 * The comparison kinds Equals, More and Less, and a contract that reports whether one requirement
 * is satisfied.
 */
namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Recovery.Requirements
{
    public enum EValidatorComparisonType
    {
        Equals,
        More,
        Less
    }
    
    public interface IStepRequirementConstraint
    {
        bool IsSatisfied();
    }
}
