/*
 * Target selectors in numeric blocks: 1 to 12 are fixed, group, any and each targets, 50 to 52 are
 * random picks, and 100 and 101 are the conditional targets X and Z.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills
{
	public enum ETargetType
	{
		None			= 0,
		SelectedTarget	= 1,
		TurnOwner		= 2,
		Self			= 3,
		AllAllies		= 4,
		AllEnemies		= 5,
		AllCharacters	= 6,
        AnyAlly         = 7,
        AnyEnemy        = 8,
        AnyCharacter    = 9,
        EachAlly        = 10,
        EachEnemy       = 11,
        EachCharacter   = 12,

		RandomAlly		= 50,
		RandomEnemy		= 51,
		RandomCharacter	= 52,

		ConditionalTargetX = 100,
		ConditionalTargetZ = 101,
	}
}
