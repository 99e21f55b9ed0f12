/*
 * Effect stack scope, Global or Target; None, at zero, is the default.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills
{
	public enum EEffectStack
	{
		None	= 0,
		Global	= 1,
		Target	= 2
	}
}
