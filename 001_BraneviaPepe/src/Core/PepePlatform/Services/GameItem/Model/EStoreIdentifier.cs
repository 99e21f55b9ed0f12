/*
 * Store identifiers 1 to 5; None, at zero, is the default.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
	public enum EStoreIdentifier
	{
		None     = 0,
		Buildings = 1,
		Crates   = 2,
		Gems     = 3,
		Gold     = 4,
		Tickets  = 5
	}
}
