/*
 * Offers a palette option for alliance flags: it shows its button texture and default state, and
 * on selection broadcasts its palette so each listening AllianceFlagViewModel updates its Palette
 * binding.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.UI.Alliance.Data.SO;
using Branevia.Pepe.Business.UI.Alliance.Messages;

namespace Branevia.Pepe.Business.UI.Alliance
{
	public class AllianceFlagPaletteViewModel : AllianceBaseFlagViewModel<AllianceFlagPaletteSO>
	{

		public override void OnShow ()
		{
			OnShow (_data.PaletteButtonTexture, _data.IsDefaultPalette);
		}

		public override void OnSelect ()
		{
			base.OnSelect ();
			MessageRouter.RaiseMessage (new AllianceFlagPaletteSelectedMessage { Palette = _data });
		}
	}
}
