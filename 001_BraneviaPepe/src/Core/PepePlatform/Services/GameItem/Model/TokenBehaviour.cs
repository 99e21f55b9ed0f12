/*
 * Token behaviours with implicit values zero to four; PvP is the default.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
	public enum TokenBehaviour
	{
		PvP,
		SpinRefill,
		PremiumSpinRefill,
		Shield,
		PvE
	}
}
