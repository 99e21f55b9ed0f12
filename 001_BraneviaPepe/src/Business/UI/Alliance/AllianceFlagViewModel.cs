/*
 * Offers a flag-shape option that shows its source texture, follows palette selections broadcast
 * by AllianceFlagPaletteViewModel, and announces its FlagSourceAssetId when selected.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.UI.Alliance.Data;
using Branevia.Pepe.Business.UI.Alliance.Data.SO;
using Branevia.Pepe.Business.UI.Alliance.Messages;
using Branevia.Pepe.Common.MVVM;

namespace Branevia.Pepe.Business.UI.Alliance
{
	public class AllianceFlagViewModel : AllianceBaseFlagViewModel<AllianceFlagSource>
	{
		public PropertyBinding<AllianceFlagPaletteSO> Palette;

		/// <summary>
		/// The palette listener lives from Awake to OnDestroy rather than show to hide, so a
		/// palette picked while this option is hidden still updates its Palette binding.
		/// </summary>
		protected override void Awake ()
		{
			base.Awake ();
			MessageRouter.AddListener<AllianceFlagPaletteSelectedMessage> (OnAllianceFlagPaletteSelected);
		}

		private void OnDestroy ()
		{
			MessageRouter.RemoveListener<AllianceFlagPaletteSelectedMessage> (OnAllianceFlagPaletteSelected);
		}

		public override void OnShow ()
		{
			OnShow (_data.FlagSourceTexture2D, _data.IsDefaultFlag);
		}

		private void OnAllianceFlagPaletteSelected (AllianceFlagPaletteSelectedMessage obj)
		{
			Palette.Value = obj.Palette;
		}

		public override void OnSelect ()
		{
			base.OnSelect ();
			MessageRouter.RaiseMessage (new AllianceFlagSourceSelectedMessage { FlagSourceAssetId = _data.FlagSourceAssetId });
		}
	}
}
