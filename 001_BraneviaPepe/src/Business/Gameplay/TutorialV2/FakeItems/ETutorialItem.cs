/*
 * Tutorial item kinds Crate and Mission; None, at zero, is the default.
 */
namespace Branevia.Pepe.Business.Gameplay.TutorialV2.FakeItems
{
	public enum ETutorialItem
	{
		None		= 0,
		Crate		= 1,
		Mission		= 2
	}
}
