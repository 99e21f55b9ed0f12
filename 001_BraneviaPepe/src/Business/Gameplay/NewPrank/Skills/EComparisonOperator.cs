/*
 * Six comparison operators valued 1 to 6; None at 0 is the default.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills
{
	public enum EComparisonOperator
	{
		None			= 0,
		Equals			= 1,
		GreaterThan		= 2,
		LessThan		= 3,
		GreaterOrEqual	= 4,
		LessOrEqual		= 5,
		NotEqual		= 6
	}
}
