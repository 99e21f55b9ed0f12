/*
 * Passes the bound value to SetPalette as an AllianceFlagPaletteSO; any other value passes null.
 */
using Branevia.Pepe.Business.UI.Alliance.Data.SO;
using Branevia.Pepe.Common.MVVM.Bindings;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
	public class FlagPaletteBinding : BaseAllianceFlagBinding
	{
		public FlagPaletteBinding()
		{
		}

		protected override void SetValue(object val)
		{
			SetPalette(val as AllianceFlagPaletteSO);
		}
	}
}
