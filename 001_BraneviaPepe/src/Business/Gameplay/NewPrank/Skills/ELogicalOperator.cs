/*
 * Logical operators And and Or; None, at zero, is the default.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills
{
	public enum ELogicalOperator
	{
		None = 0,
		And  = 1,
		Or   = 2
	}
}
