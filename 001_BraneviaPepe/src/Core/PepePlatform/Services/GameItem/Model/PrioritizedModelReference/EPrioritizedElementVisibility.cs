/*
 * Visibility states for prioritized elements; Available is zero, the default value.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.PrioritizedModelReference
{
	public enum EPrioritizedElementVisibility
	{
		Available,
		Blocked,
		Unavailable
	}
}
