/*
 * Cardinality values 0 to 3 are implicit; One, listed first, is the default.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills
{
	public enum ETargetCardinality
	{
		One,
		Any,
		All,
		Each
	}
}
