/*
 * Shows the popup after an alliance is created or joined. It reads the name and flag ids from
 * AllianceFacade and loads the palette asset asynchronously. It picks the joined or created text
 * from IsJoinAllianceSuccess, then resets that flag. OnHide clears the palette binding and unloads
 * its handle, and Continue moves on to the activities screen.
 */
using Branevia.Pepe.Business.UI.Alliance.Data.SO;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Alliance
{
	public class AllianceCreatedJoinedPopupViewModel : ViewModel
	{
		[SerializeField]
		string _allianceJoinedLocKey;

		[SerializeField]
		string _allianceCreatedLocKey;

		AllianceFacade _allianceFacade;
		AssetFacade _assetFacade;

		public PropertyBinding<string> AllianceName;
		public PropertyBinding<string> AllianceCreatedJoinedLocKey;
		public PropertyBinding<AllianceFlagSourceAndPaletteAssetIds> FlagSourceAndPaletteAssetIds;
		public PropertyBinding<AllianceFlagPaletteSO> FlagPalette;
		IAssetHandle _flagPaletteHandle;

		public override void OnShow()
		{
			if (_allianceFacade == null)
			{
				_allianceFacade = ServiceFactory.Instance.Resolve<AllianceFacade>();
				_assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
			}

			base.OnShow();

			AllianceName.Value = _allianceFacade.AllianceData.Name;
			FlagSourceAndPaletteAssetIds.Value = new AllianceFlagSourceAndPaletteAssetIds(_allianceFacade.AllianceData.FlagSourceId, _allianceFacade.AllianceData.FlagPaletteId);
			System.Action<AllianceFlagPaletteSO, string> flagPaletteCallback = delegate (AllianceFlagPaletteSO flagPalette, string paletteAssetId)
			{
				// Responses for any palette other than the current FlagPaletteId are ignored.
				if (paletteAssetId != _allianceFacade.AllianceData.FlagPaletteId)
				{
					return;
				}
				FlagPalette.Value = flagPalette;
			};
			_flagPaletteHandle = _assetFacade.GetAssetByIdAsync(_allianceFacade.AllianceData.FlagPaletteId, flagPaletteCallback, "UI/Textures/Alliance/Flag_Palettes");
			AllianceCreatedJoinedLocKey.Value = _allianceFacade.AllianceTempInfo.IsJoinAllianceSuccess ? _allianceJoinedLocKey : _allianceCreatedLocKey;
			// Resetting the flag makes the next show default to the created text unless a join
			// sets it again.
			_allianceFacade.AllianceTempInfo.IsJoinAllianceSuccess = false;
		}

		public override void OnHide()
		{
			// The binding is cleared before the handle unloads, and the null check keeps a second
			// OnHide from unloading twice.
			if (_flagPaletteHandle != null)
			{
				FlagPalette.Value = null;
				_flagPaletteHandle.Unload();
				_flagPaletteHandle = null;
			}

			base.OnHide();
		}

		public void Continue()
		{
			Branevia.UI.Base.UIManager.Instance.ChangeState("ALLIANCE_JOINED_ACTIVITIES");
		}
	}
}
