/*
 * Plays the event leaderboard celebration, claims the event's rewards and shows them in a popup.
 * SetData stores the context and sets the event name as the title on a sibling
 * StorePurchasedItemGroupViewModel. OnShow fills up to four finalist slots, picks texts by the
 * player's position and the event kind, loads the score icon, and defers the rank animation by one
 * frame. That animation sends the claim request; the reply waits until the "in" animation has
 * played for the configured delay, then triggers "out" and opens the rewards popup.
 */
using System.Collections;
using Branevia.Pepe.Common.DownloadableAsset;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Common.MVVM.Helpers;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Business.UI.Store.V2;
using Branevia.Util;
using Frictionless;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.EventLeaderboard
{
    public class EventLeaderboardClaimRewardsViewModel : ViewModel
    {
        [SerializeField] private Animator _rankingsAnimator;

        [Header("Players' ViewModels")]
        [SerializeField] private StaticViewModelsHelper _firstPlayerHelper;
        [SerializeField] private StaticViewModelsHelper _secondPlayerHelper;
        [SerializeField] private StaticViewModelsHelper _thirdPlayerHelper;
        [SerializeField] private StaticViewModelsHelper _fourthOrOnPlayerHelper;

        /// <summary>
        /// Minimum seconds between the "in" and "out" triggers, counted from the moment the claim
        /// is sent.
        /// </summary>
        [SerializeField, Range(0.0f, 10.0f)] private float _delayBeforeOutAnimation = 2.0f;

        public PropertyBinding<RawImageBindingSetup> ScoreIcon;
        public PropertyBinding<string> TopMessageText;
        public PropertyBinding<string> BottomMessageText;

        /// <summary>
        /// Index 0 is used for any position above 3 and indexes 1 to 3 for the podium places, so
        /// every key array needs exactly these four entries.
        /// </summary>
        private readonly string[] _topPlayerTextsLocKeys = { "leaderboard_celeb_top_players", "leaderboard_celeb_1st_place", "leaderboard_celeb_2nd_place", "leaderboard_celeb_3rd_place" };
        private readonly string[] _bottomPlayerTextsLocKeys = { "leaderboard_celeb_my_position", "leaderboard_celeb_1st_place_message", "leaderboard_celeb_2nd_place_message", "leaderboard_celeb_3rd_place_message" };

        private readonly string[] _topAllianceTextsLocKeys = { "leaderboard_celeb_top_alliances", "leaderboard_celeb_1st_place_alliance", "leaderboard_celeb_2nd_place_alliance", "leaderboard_celeb_3rd_place_alliance" };
        private readonly string[] _bottomAllianceTextsLocKeys = { "leaderboard_celeb_my_alliance", "leaderboard_celeb_1st_place_alliance_message", "leaderboard_celeb_2nd_place_alliance_message", "leaderboard_celeb_3rd_place_alliance_message" };


        private readonly int _animInParamHash = Animator.StringToHash("in");
        private readonly int _animOutParamHash = Animator.StringToHash("out");
        private readonly int _animRankParamHash = Animator.StringToHash("rank");

        private EventLeaderboardFacade _eventLeaderboardFacade;
        private EventLeaderboardClaimRewardsContext _context;
        /// <summary>
        /// Kept for the reply handler, because OnHide sets _context to null and the rewards may
        /// arrive after that.
        /// </summary>
        private EventLeaderboardClaimRewardsContext _claimedContext;
        private float _timeToAnimOut;

        private IDownloadableAsset<Texture2D> _iconDownloadableHandle;

        public override void SetData(object data)
        {
            _context = data as EventLeaderboardClaimRewardsContext;
            if (_context != null)
            {
                LocalizationService localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
                // Requires a StorePurchasedItemGroupViewModel on the same object.
                StorePurchasedItemGroupViewModel titleViewModel = GetComponent<StorePurchasedItemGroupViewModel>();
                titleViewModel.SetProductName(localizationService.Localize(_context.EventInfo.Config.NameLocKey));
            }
        }

        public override void OnShow()
        {
            base.OnShow();

            // Without a context only the base show runs: no slots, texts, icon, animation or
            // claim.
            if (_context == null)
            {
                return;
            }

            if (_eventLeaderboardFacade == null)
            {
                _eventLeaderboardFacade = ServiceFactory.Instance.Resolve<EventLeaderboardFacade>();
            }

            // Each slot receives null when there are fewer finalists than its index needs.
            _firstPlayerHelper.SetData(_context.Finalists.Count > 0 ? _eventLeaderboardFacade.ConvertToPlayerInfo(_context.Finalists[0], _context.EventInfo.Competitor) : null, true);
            _secondPlayerHelper.SetData(_context.Finalists.Count > 1 ? _eventLeaderboardFacade.ConvertToPlayerInfo(_context.Finalists[1], _context.EventInfo.Competitor) : null, true);
            _thirdPlayerHelper.SetData(_context.Finalists.Count > 2 ? _eventLeaderboardFacade.ConvertToPlayerInfo(_context.Finalists[2], _context.EventInfo.Competitor) : null, true);
            _fourthOrOnPlayerHelper.SetData(_context.Finalists.Count > 3 ? _eventLeaderboardFacade.ConvertToPlayerInfo(_context.Finalists[3], _context.EventInfo.Competitor) : null, true);

            int position = _context.EventInfo.Competitor.Position;
            // Example: position 2 selects the second-place keys; position 7 becomes 0 and selects
            // the general keys.
            position = position > 3 ? 0 : position;

            LocalizationService localization = ServiceFactory.Instance.Resolve<LocalizationService>();

            TopMessageText.Value = localization.Localize(_context.EventInfo.IsAllianceEvent ? _topAllianceTextsLocKeys[position] : _topPlayerTextsLocKeys[position]);
            BottomMessageText.Value = localization.Localize(_context.EventInfo.IsAllianceEvent ? _bottomAllianceTextsLocKeys[position] : _bottomPlayerTextsLocKeys[position]);

            if (!string.IsNullOrEmpty(_context.EventInfo.Config.ScoreIcon))
            {
                // Unloads any earlier handle before starting a new load, so repeated shows do not
                // keep two icon loads.
                ClearDownloadableAsset(ref _iconDownloadableHandle);
                // The icon stays in the Loading state until OnIconDownloaded switches it to On
                // with the texture.
                ScoreIcon.Value = new RawImageBindingSetup(ERawImageBindingState.Loading, null);
                _iconDownloadableHandle = DownloadableAssetSystem.Instance.LoadAsset(_context.EventInfo.Config.ScoreIcon, DownloadableAssetConversion.ToTexture2D, OnIconDownloaded);
            }

            EventProxy.InvokeNextFrame(PlayerLeaderboardAnimation);
        }

        public override void OnHide()
        {
            base.OnHide();
            ClearDownloadableAsset(ref _iconDownloadableHandle);

            if (_context != null)
            {
                _context = null;
                _firstPlayerHelper.OnHide();
                _secondPlayerHelper.OnHide();
                _thirdPlayerHelper.OnHide();
                _fourthOrOnPlayerHelper.OnHide();
            }
        }

        private void OnIconDownloaded(IDownloadableAsset<Texture2D> downloadableAsset)
        {
            ScoreIcon.Value = new RawImageBindingSetup(ERawImageBindingState.On, downloadableAsset.Asset);
        }

        private static void ClearDownloadableAsset<T>(ref IDownloadableAsset<T> downloadableAsset)
        {
            if (downloadableAsset != null)
            {
                downloadableAsset.Unload();
                downloadableAsset = null;
            }
        }

        private void PlayerLeaderboardAnimation()
        {
            // Same position mapping as in OnShow; the animator's rank parameter receives 0 to 3.
            int position = _context.EventInfo.Competitor.Position > 3 ? 0 : _context.EventInfo.Competitor.Position;

            _rankingsAnimator.SetInteger(_animRankParamHash, position);
            _rankingsAnimator.SetTrigger(_animInParamHash);
            _timeToAnimOut = Time.time + _delayBeforeOutAnimation;

            _claimedContext = _context;
            // One claim request is sent for each show that has a context.
            _eventLeaderboardFacade.ClaimRewards(_context.EventInfo.InstanceId, OnRewardsReceived);
        }

        private void OnRewardsReceived(List<GIItemDropEntity> rewards)
        {
            StartCoroutine(WaitAndShowRewards(rewards));
        }

        private IEnumerator WaitAndShowRewards(List<GIItemDropEntity> rewards)
        {
            // Example: "in" fires at time 10.0 with a 2.0 delay, so "out" is due at 12.0; a reply
            // at 11.3 waits 0.7 s, and a reply at 12.5 continues at once.
            float delay = Mathf.Max(_timeToAnimOut - Time.time, 0f);
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }

            _rankingsAnimator.SetTrigger(_animOutParamHash);

            var rewardPopupFacade = ServiceFactory.Instance.Resolve<RewardPopupFacade>();
            string rewardTitle = ServiceFactory.Instance.Resolve<LocalizationService>().Localize(_claimedContext.EventInfo.Config.NameLocKey);
            // The popup is titled with the localized event name and is given the event instance
            // id.
            rewardPopupFacade.ShowStoreRewardsPopup(rewardTitle, rewards, _claimedContext.EventInfo.InstanceId);
        }
    }
}
