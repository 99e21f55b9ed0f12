/*
 * Serves as the shared base for views of one SearchAllianceResult. It stores the result from
 * SetData and fills the name, description, member count, trophies and flag bindings from that
 * result and the alliance config item. OnJoinPressed enters the BLOCKER_LOADING state and asks
 * AllianceFacade to join. Success, or any alliance error notification received while shown,
 * removes the loading layer, and success then moves on to ALLIANCE_CREATED.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.UI.Common;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Alliance.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.UI.Base;
using Frictionless;

namespace Branevia.Pepe.Business.UI.Alliance
{
	public class AllianceSearchResultBaseViewModel : ViewModel
	{
		/// <summary>
		/// These fields are protected so AllianceSearchDetailsViewModel can reuse the facade and
		/// the config loaded by LoadSearchResultData.
		/// </summary>
		protected AllianceFacade _allianceFacade;
		protected GIAllianceConfig _giAllianceConfig;

		private SearchAllianceResult _searchAllianceResult;
		public PropertyBinding<string> AllianceName;
		public PropertyBinding<string> Description;
		public PropertyBinding<string> NumberOfPlayers;
		public PropertyBinding<string> AllianceTrophies;
		public PropertyBinding<AllianceFlagSourceAndPaletteAssetIds> FlagSourceAndPaletteAssetIds;

		public override void SetData (object data)
		{
			base.SetData (data);
			// An argument that is not a SearchAllianceResult leaves the field null, which OnShow
			// treats as nothing to display.
			_searchAllianceResult = data as SearchAllianceResult;
		}

		public override void OnShow ()
		{
			if (_allianceFacade == null) {
				_allianceFacade = ServiceFactory.Instance.Resolve<AllianceFacade> ();
			}

			base.OnShow ();

			MessageRouter.AddListener<AllianceErrorNotificationMessage> (OnAllianceError);

			// With no result yet, only the error listener is set up;
			// AllianceSearchDetailsViewModel loads data later, when a row is selected.
			if (_searchAllianceResult == null) {
				return;
			}

			LoadSearchResultData ();
		}

		public void LoadSearchResultData ()
		{
			_giAllianceConfig = ServiceFactory.Instance.Resolve<GameItemFacade> ().GetFirstOrDefaultItemByType<GIAllianceConfig> ();

			AllianceName.Value = _searchAllianceResult.Name;
			Description.Value = _searchAllianceResult.Description;

			// Without an alliance config, the name and description still update, but the count,
			// trophies and flag keep their old values, because the count needs MaxAllianceSize.
			if (_giAllianceConfig == null) {
				return;
			}

			// Formats members over the maximum size; for example, 12 members with MaxAllianceSize
			// 30 shows "12/30".
			NumberOfPlayers.Value = string.Format ("{0}/{1}", _searchAllianceResult.NumberOfPlayers, _giAllianceConfig.MaxAllianceSize);
			AllianceTrophies.Value = StringUtils.ToUnitPresentation (_searchAllianceResult.TrophiesCount.ToString (), 6, 0);
			FlagSourceAndPaletteAssetIds.Value = new AllianceFlagSourceAndPaletteAssetIds (_searchAllianceResult.FlagSourceAssetId, _searchAllianceResult.FlagPaletteAssetId);
		}

		public override void OnHide ()
		{
			base.OnHide ();
			MessageRouter.RemoveListener<AllianceErrorNotificationMessage> (OnAllianceError);
		}

		private void OnAllianceError (AllianceErrorNotificationMessage obj)
		{
			DisableLoadingFeedback ();
		}

		public void OnJoinPressed ()
		{
			UIManager.Instance.ChangeState ("BLOCKER_LOADING");
			_allianceFacade.JoinAlliance (_searchAllianceResult.Id, OnJoinSuccess);
		}

		private void OnJoinSuccess ()
		{
			DisableLoadingFeedback ();

			UIManager.Instance.ChangeState ("ALLIANCE_CREATED");
		}

		/// <summary>
		/// Called on join success and on alliance errors, so the blocking state entered by
		/// OnJoinPressed ends either way.
		/// </summary>
		private void DisableLoadingFeedback ()
		{
			UIManager.Instance.DisableLayer (6);
		}
	}
}
