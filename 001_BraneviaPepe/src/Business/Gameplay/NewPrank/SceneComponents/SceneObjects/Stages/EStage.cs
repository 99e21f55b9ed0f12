/*
 * Stage names with CurrentStage fixed at 0, then Stage1 at 1 and Stage2 at 2.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Stages
{
	public enum EStage
	{
		CurrentStage = 0,
		Stage1,
		Stage2
	}
}
