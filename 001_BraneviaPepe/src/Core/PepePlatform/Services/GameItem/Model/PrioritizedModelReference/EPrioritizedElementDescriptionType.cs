/*
 * Whether a prioritized element's description is a currency or text.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.PrioritizedModelReference
{
	public enum EPrioritizedElementDescriptionType
	{
		Currency,
		Text
	}
}
