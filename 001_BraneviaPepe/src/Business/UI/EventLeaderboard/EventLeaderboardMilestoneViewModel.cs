/*
 * Fills the panel header for one event leaderboard. SetData takes an EventLeaderboardInfo, and
 * OnShow, when that is set, fills the title, description, score, ribbon colour and milestone list.
 * It then computes the progress bar value, loads the score icon and starts the countdown. The
 * milestone step writes IsMilestoneAchieved onto the config's milestone objects, which are the
 * same list just bound to EventMilestones. Start must resolve the localization service before
 * OnShow uses it. At most one AutomaticClockHelper drives EventTimer: it is replaced on each show
 * and disposed in OnHide.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Frictionless;
using Branevia.Pepe.Common.DownloadableAsset;
using Branevia.Pepe.Common.Localization;

using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;

namespace Branevia.Pepe.Business.UI.EventLeaderboard
{
    //--------------------------------------------------------------------------
    public class EventLeaderboardMilestoneViewModel : ViewModel
    {
        public ViewModel.PropertyBinding<string>                                    EventTitle;
        public ViewModel.PropertyBinding<string>                                    EventDescription;
        public ViewModel.PropertyBinding<string>                                    EventTimer;
        public ViewModel.PropertyBinding<string>                                    PlayerScore;
        /// <summary>
        /// Fraction of the whole milestone track that is filled, kept within 0 to 1 by the clamp in
        /// SetupEventLeaderboardMilestone.
        /// </summary>
        public ViewModel.PropertyBinding<float>                                     MilestoneProgression;
        public ViewModel.PropertyBinding<List<EventLeaderboardMilestone>>           EventMilestones;
        public ViewModel.PropertyBinding<RawImageBindingSetup>                      ScoreIcon;        
        public ViewModel.PropertyBinding<Color>                                     EventLeaderboardTitleRibbonColor;

        private EventLeaderboardInfo                _eventInfo;
        private LocalizationService                 _localizationService;
        private EventLeaderboardFacade              _eventLeaderboardFacade;
        /// <summary>
        /// The running countdown, disposed before each replacement and in OnHide.
        /// </summary>
        private AutomaticClockHelper                _clock;
        /// <summary>
        /// Handle of the score icon download, unloaded before every new load.
        /// </summary>
        private IDownloadableAsset<Texture2D>       _iconDownloadableHandle;
        //--------------------------------------------------------------------------

        private const string _leaderboardPanelEventEndTimerKey      = @"leaderboard_panel_event_ends_timer";
        /// <summary>
        /// Prefixes for the timer text: the first is used while the event has started, and the
        /// second in any other state.
        /// </summary>
        private const string _leaderboardPanelClaimExpireTimerKey   = @"leaderboard_panel_claim_expires_timer";

        //--------------------------------------------------------------------------

        void Start()
        {
            // The league and timer setup use _localizationService, so it has to be resolved here
            // before OnShow runs them.
            if (_localizationService == null)
                _localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();

            if (_eventLeaderboardFacade == null)
                _eventLeaderboardFacade = ServiceFactory.Instance.Resolve<EventLeaderboardFacade>();
        }

        //--------------------------------------------------------------------------

        public override void SetData(object data)
        {
            base.SetData(data);
            _eventInfo = data as EventLeaderboardInfo;
        }

        //--------------------------------------------------------------------------

        public override void OnShow()
        {
            base.OnShow();

            if (_eventInfo == null) return;

            SetupEventLeaderboardLeague();
            SetupEventLeaderboardMilestone();
            SetupEventTimer();
        }

        //--------------------------------------------------------------------------

        private void SetupEventLeaderboardLeague()
        {
            var config = _eventInfo.Config;
            var league = config.DefaultLeague;

            // The title always comes from the default league, while the ribbon colour below is
            // looked up by the competitor's league.
            EventTitle.Value = _localizationService.Localize(league.NameLocKey);
            EventDescription.Value = _localizationService.Localize(config.DescriptionLocKey);
            PlayerScore.Value = _eventInfo.Competitor.Score.ToUnitPresentationCommaOnly();
            EventMilestones.Value = config.Milestones;

            Color ribbonColor = Color.magenta;
            // Competitor.League is used directly as an index into config.Leagues.
            int league_idx = _eventInfo.Competitor.League;

            ColorUtility.TryParseHtmlString(config.Leagues[league_idx].RibbonColor, out ribbonColor);

            EventLeaderboardTitleRibbonColor.Value = ribbonColor;
        }

        //--------------------------------------------------------------------------

        private void SetupEventLeaderboardMilestone()
        {
            var config = _eventInfo.Config; 
            int playerScore = _eventInfo.Competitor.Score;
            
            // Ends as one past the index of the last milestone, in list order, whose score the
            // player has reached, or 0 when none has been reached.
            int selectedMilestone = 0;
            
            // The loop does not stop early, so every reached milestone is flagged; flags are only
            // ever set to true here.
            for (int i = 0; i < config.Milestones.Count; i++)
            {
                if (playerScore >= config.Milestones[i].MilestoneScore)
                {
                    config.Milestones[i].IsMilestoneAchieved = true;
                    selectedMilestone = i + 1;
                }   
            }

            //set to max relative to the size of it.
            if (selectedMilestone >= config.Milestones.Count)
                    selectedMilestone = config.Milestones.Count - 1;
            
            // Progress splits into equal segments, one per milestone; completedProgress counts the
            // segments already completed.
            float completedProgress = selectedMilestone / (float)config.Milestones.Count;
            
            // With milestones of 100, 200, 300 and 400 and a score of 450, all four are reached,
            // so selectedMilestone becomes 4 and is cut to 3. That gives a target of 400 and a
            // previous score of 300, and a result of 0.75 + (450-300)/100/4 = 1.125, clamped to 1.
            var milestone = config.Milestones[selectedMilestone].MilestoneScore;
            // The first segment counts from zero, so a score of 50 against a first milestone of
            // 100 gives 50/100/4 = 0.125.
            var previousMilestone = selectedMilestone > 0 ? config.Milestones[selectedMilestone - 1].MilestoneScore : 0;
              
            // Adds the player's gain since the previous milestone as a fraction of the gap to the
            // target milestone, scaled to one segment. With 4 milestones of 100, 200, 300, 400 and
            // a score of 150: index 1, so 0.25 + (150-100)/(200-100)/4 = 0.375.
            float segmentProgress = (float)(playerScore - previousMilestone) / (milestone - previousMilestone) / config.Milestones.Count;

            // Clamped because a score past the last milestone can push the sum beyond 1.
            float result = Mathf.Clamp01(completedProgress + segmentProgress);
            
            MilestoneProgression.Value = result;

            // With no icon configured, ScoreIcon keeps whatever value it already had.
            if (!string.IsNullOrEmpty(config.ScoreIcon))
            {
                ClearDownloadableAsset(ref _iconDownloadableHandle);
                // The icon shows a loading state until OnIconDownloaded supplies the texture.
                ScoreIcon.Value = new RawImageBindingSetup(ERawImageBindingState.Loading, null);
                _iconDownloadableHandle = DownloadableAssetSystem.Instance.LoadAsset<Texture2D>(config.ScoreIcon, DownloadableAssetConversion.ToTexture2D, OnIconDownloaded);
            }
        }
         private void OnIconDownloaded(IDownloadableAsset<Texture2D> downloadableasset)
        {
            ScoreIcon.Value = new RawImageBindingSetup(ERawImageBindingState.On, downloadableasset.Asset);
        }

        /// <summary>
        /// The ref parameter lets the caller's field itself be set to null after the unload.
        /// </summary>
        private static void ClearDownloadableAsset<T>(ref IDownloadableAsset<T> downloadableAsset)
        {
            if (downloadableAsset != null)
            {
                downloadableAsset.Unload();
                downloadableAsset = null;
            }
        }      

        //--------------------------------------------------------------------------

        private void SetupEventTimer()
        {
            float remainingTime = _eventInfo.GetRemainingTimeAndRefreshState();

            // An event with no time left gets a blank timer, and no new clock is created.
            if (remainingTime <= 0f)
            {
                EventTimer.Value = string.Empty;
                return;
            }

            // The old clock is disposed before being replaced, so only one clock writes to
            // EventTimer.
            if (_clock != null)
            {
                _clock.Dispose();
                _clock = null;
            }

            string localizationKey = _eventInfo.State == EEventLeaderboardState.Started
                ? _leaderboardPanelEventEndTimerKey
                : _leaderboardPanelClaimExpireTimerKey;

            // The clock is given the EventTimer binding, TimerEnded as its end callback and the
            // localized prefix, and it starts from the remaining time fetched above.
            _clock = new AutomaticClockHelper(EventTimer, TimerEnded, _localizationService.Localize(localizationKey));
            _clock.SetRemainingTime(remainingTime);
            _clock.Start();
        }

        //--------------------------------------------------------------------------

        private void TimerEnded()
        {
            // When the countdown ends, the text is only cleared; the state is not reloaded.
            EventTimer.Value = string.Empty;
        }

        public override void OnHide()
        {
            // The countdown is stopped before the base hide runs, so it does not keep updating a
            // hidden panel.
            if (_clock != null)
            {
                _clock.Dispose();
                _clock = null;
            }

            base.OnHide();
        }
    }
}
