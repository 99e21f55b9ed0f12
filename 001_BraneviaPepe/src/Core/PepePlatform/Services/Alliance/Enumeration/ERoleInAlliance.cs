/*
 * Role in an alliance with explicit values, from Leader at 0 to Requester at 3.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Alliance.Enumeration
{
	public enum ERoleInAlliance
	{
		Leader    = 0,
		Officer   = 1,
		Member    = 2,
		Requester = 3
	}
}
