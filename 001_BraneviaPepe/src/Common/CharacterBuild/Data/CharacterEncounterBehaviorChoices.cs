/*
 * Encounter behavior choices numbered 1 to 6, RandomBehavior plus five Go options; None is 0.
 */
namespace Branevia.Pepe.Common.CharacterBuild.Data
{
	public enum CharacterEncounterBehaviorChoices
	{
		None                    = 0,
		RandomBehavior          = 1,
		GoIdle                  = 2,
		GoSpecialIdle           = 3,
		GoFavoritePlace         = 4,
		GoRandomPlace           = 5,
		GoPrank                 = 6
	}
}
