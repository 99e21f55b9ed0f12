/*
 * Prank skill power kinds; Unknown is last, so the default value is FiveStars.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
	public enum PrankSkillPowerType
	{
		FiveStars,
		Binary,
		Incremental,
		Unknown
	}
}
