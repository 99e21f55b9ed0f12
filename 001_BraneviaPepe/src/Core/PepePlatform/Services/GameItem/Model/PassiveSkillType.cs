/*
 * Passive skill categories; Unknown is zero, so default values read Unknown.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
	public enum PassiveSkillType
	{
		Unknown,
		Rivalry,
		Regional,
		Friendship,
		Trait,
		Comeback,
	}
}
