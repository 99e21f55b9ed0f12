/*
 * The behaviours a tutorial marker can have: None at 0, then seven actions from Highlight to
 * LookAt.
 */
namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Markers.Behaviours
{
    public enum ETutorialMarkerBehaviour
    {
        None,
        Highlight,
        AdvanceTutorial,
        AdvanceStepConfig,
        Hide,
        StopNavAgent,
        ZoomIn,
        LookAt
    }
}
