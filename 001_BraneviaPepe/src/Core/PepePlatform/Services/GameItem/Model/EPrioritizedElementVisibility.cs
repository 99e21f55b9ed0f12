/*
 * Element visibility 0 to 2; Available, at zero, is the default.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
	public enum EPrioritizedElementVisibility
	{
		Available = 0,
		Blocked = 1,
		Unavailable = 2
	}
}
