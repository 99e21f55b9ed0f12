/*
 * Plain value structs holding an amount, and current and total XP.
 */
namespace Branevia.Pepe.Common.MVVM.BindingModel.Test
{
	public struct Amount
	{
		public int Value;
	}

	public struct XpData
	{
		public int CurrentXp;
		public int TotalXp;
	}
}
