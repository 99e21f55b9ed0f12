/*
 * Shows members' individual contributions to an alliance leaderboard event, with the top three in
 * their own item views and the rest in a bound list. SetData checks the event info and the
 * player's alliance, starts the score icon download and builds the request parameters. OnShow
 * sends the request, and the success callback splits the results between the podium and the list.
 * OnHide clears the views, unloads the icon and drops the parameters, so each show needs a fresh
 * SetData first.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.UI.Leaderboards;
using Branevia.Pepe.Common.DownloadableAsset;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.Collections;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Services.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.EventLeaderboard
{
    public class EventLeaderboardAllianceContributionViewModel : ViewModel
    {
        public PropertyBinding<List<LeaderboardCompetitorInfo>> CompetitorsInfoList = new PropertyBinding<List<LeaderboardCompetitorInfo>>();

        public PropertyBinding<RawImageBindingSetup> ScoreIcon = new PropertyBinding<RawImageBindingSetup>();
        public PropertyBinding<bool> IsLoadingData = new PropertyBinding<bool>();
        public PropertyBinding<bool> NoPlayers = new PropertyBinding<bool>();
        /// <summary>
        /// True for one to three competitors, when everyone fits on the podium.
        /// </summary>
        public PropertyBinding<bool> HasTopPlayersOnly = new PropertyBinding<bool>();
        
        /// <summary>
        /// Podium slots are filled in order by FillTopPlayer, and an unused slot gets
        /// SetData(null).
        /// </summary>
        [SerializeField]
        private LeaderboardItemViewModel _first;
        [SerializeField]
        private LeaderboardItemViewModel _second;
        [SerializeField]
        private LeaderboardItemViewModel _third;
        
        /// <summary>
        /// Built by SetData and cleared by OnHide; OnShow sends no request while it is null.
        /// </summary>
        private GetAllianceIndividualContributionParams _getAllianceIndividualContributionParams;
        private EventLeaderboardFacade _eventLeaderboardFacade;
        private AllianceFacade _allianceFacade;
        
        /// <summary>
        /// Score icon download handle; it is unloaded before a new download and whenever the fields
        /// are cleared.
        /// </summary>
        private IDownloadableAsset<Texture2D> _iconDownloadableHandle;
        
        public override void SetData(object data)
        {
            // Facades are resolved before the checks below, so they exist even when validation
            // fails.
            base.SetData(data);
            if (_allianceFacade == null)
                _allianceFacade = ServiceFactory.Instance.Resolve<AllianceFacade>();
            
            if (_eventLeaderboardFacade == null)
                _eventLeaderboardFacade = ServiceFactory.Instance.Resolve<EventLeaderboardFacade>();

            if (data is not EventLeaderboardInfo eventLeaderboardInfo)
            {
                Debug.LogError(DebugLogHelper.FormatWithMethodCalls("eventLeaderboardInfo == null!"));
                return;
            }
            
            if (!_allianceFacade.IsPlayerInAlliance())
            {
                Debug.LogError(DebugLogHelper.FormatWithMethodCalls("_allianceFacade.IsPlayerInAlliance() == false!"));
                return;
            }

            // The roster size is passed to the request below, so an empty roster stops here.
            if(_allianceFacade.PlayerItemAlliance.Players.IsNullOrEmpty())
            {
                Debug.LogError(DebugLogHelper.FormatWithMethodCalls("_allianceFacade.PlayerItemAlliance.Players.IsNullOrEmpty() == true!"));
                return;
            }

            if(!string.IsNullOrEmpty(eventLeaderboardInfo.Config?.ScoreIcon))
            {
                // Releases any earlier icon first and shows a loading state until OnIconDownloaded
                // replaces it.
                ClearDownloadableAsset(ref _iconDownloadableHandle);
                ScoreIcon.Value = new RawImageBindingSetup(ERawImageBindingState.Loading, null);
                _iconDownloadableHandle = DownloadableAssetSystem.Instance.LoadAsset(eventLeaderboardInfo.Config.ScoreIcon, DownloadableAssetConversion.ToTexture2D, OnIconDownloaded);
            }

            // Holds the alliance id, the event instance id and the member count, with false as the
            // last argument.
            _getAllianceIndividualContributionParams = new GetAllianceIndividualContributionParams(_allianceFacade.PlayerItemAlliance.AllianceId, eventLeaderboardInfo.InstanceId, _allianceFacade.PlayerItemAlliance.Players.Count, false);
        }

        public override void OnShow()
        {
            base.OnShow();
            if (_getAllianceIndividualContributionParams == null)
            {
                Debug.LogError(DebugLogHelper.FormatWithMethodCalls("_eventLeaderboardAllianceContributionData == null!"));
                return;
            }
            
            // IsLoadingData takes the facade's return value, and both callbacks set it back to
            // false.
            IsLoadingData.Value = _eventLeaderboardFacade.GetAllianceIndividualContribution(_getAllianceIndividualContributionParams, OnGetAllianceIndividualContributionSuccess, OnGetAllianceIndividualContributionError);
        }

        public override void OnHide()
        {
            base.OnHide();
            ClearFields();
            // Without parameters, OnShow logs an error until SetData runs again.
            _getAllianceIndividualContributionParams = null;
            NoPlayers.Value = false;
            HasTopPlayersOnly.Value = false;
        }
        
        private void ClearFields()
        {
            _first.SetData(null);
            _second.SetData(null);
            _third.SetData(null);

            // The bound list is cleared in place; a null list is skipped.
            CompetitorsInfoList.Value?.Clear();
            ClearDownloadableAsset(ref _iconDownloadableHandle);
            ScoreIcon.Value = null;
        }

        private void OnIconDownloaded(IDownloadableAsset<Texture2D> downloadableAsset)
        {
            ScoreIcon.Value = new RawImageBindingSetup(ERawImageBindingState.On, downloadableAsset.Asset);
        }

        /// <summary>
        /// Takes the field by ref so unloading also nulls the caller's handle, and a second clear
        /// does nothing.
        /// </summary>
        private static void ClearDownloadableAsset<T>(ref IDownloadableAsset<T> downloadableAsset)
        {
            if (downloadableAsset != null)
            {
                downloadableAsset.Unload();
                downloadableAsset = null;
            }
        }

        private void OnGetAllianceIndividualContributionSuccess(List<BaseEventLeaderboardCompetitor> competitorsList, BaseEventLeaderboardCompetitor playerCompetitorInfo)
        {
            NoPlayers.Value = competitorsList.IsNullOrEmpty();
            // For example, 2 competitors give NoPlayers false and HasTopPlayersOnly true, while 5
            // give false for both.
            HasTopPlayersOnly.Value = !NoPlayers.Value && competitorsList.Count <= 3;
            IsLoadingData.Value = false;
            if (NoPlayers.Value)
            {
                ClearFields();
                return;
            }

            // Converts the raw competitors, together with the player's own record, into display
            // info; its order decides who fills the podium.
            var competitorsInfoList = _eventLeaderboardFacade.ConvertToPlayerInfo(competitorsList, playerCompetitorInfo);
            var positionIndex = 0;
            FillTopPlayer(competitorsInfoList, _first, ref positionIndex);
            FillTopPlayer(competitorsInfoList, _second, ref positionIndex);
            FillTopPlayer(competitorsInfoList, _third, ref positionIndex);
            // Removes the podium entries from the list: with 5 entries positionIndex ends at 3 and
            // the list keeps the last 2, while with 2 entries it ends at 2 and the list is empty.
            competitorsInfoList.RemoveRange(0, positionIndex);
            CompetitorsInfoList.Value = competitorsInfoList;
        }

        private static void FillTopPlayer(List<LeaderboardCompetitorInfo> competitorsInfoList, LeaderboardItemViewModel leaderboardItemViewModel, ref int positionIndex)
        {
            // An index past the end or a null entry clears the slot and leaves positionIndex
            // unchanged, so the next slot tries the same index.
            var competitorInfo = competitorsInfoList.Count > positionIndex ? competitorsInfoList[positionIndex] : null;
            if (competitorInfo != null)
            {
                leaderboardItemViewModel.SetData(competitorInfo);
                positionIndex++;
            }
            else
            {
                leaderboardItemViewModel.SetData(null);
            }
        }

        private void OnGetAllianceIndividualContributionError()
        {
            // On failure only the loading flag resets, and the podium and list keep whatever they
            // showed before.
            IsLoadingData.Value = false;
        }
    }
}
