/*
 * Whether an element's description is currency or text; Currency is the default.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
	public enum EPrioritizedElementDescriptionType
	{
		Currency,
		Text
	}
}
