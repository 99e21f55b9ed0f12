/*
 * An optional extra action for a tutorial step, with Nothing at 0.
 */
namespace Branevia.Pepe.Business.Gameplay.TutorialV2
{
	public enum EStepAdditionalAction
	{
		Nothing,
		EnableManualClaim,
		EnableDelivery
	}
}
