/*
 * A marker behaviour whose Advance moves the tutorial manager on to its next step config.
 */
using Branevia.Pepe.Business.Gameplay.TutorialV2.Markers;
namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Markers.Behaviours
{
	public class AdvanceStepConfigBehaviour : AdvanceTutorialBehavior 
	{
		protected override void Advance() {
			TutorialManagerV2.Instance.AdvanceStepConfig();
		}
	}	
}
