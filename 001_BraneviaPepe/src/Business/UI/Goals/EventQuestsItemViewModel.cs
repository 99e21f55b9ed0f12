/*
 * Presents one entry of the event quest list in one of three forms, chosen by the data's ItemType.
 * The forms are a ribbon header with a colour, a downloaded icon and a countdown; a
 * completed-quest card; or a regular or bonus quest card handed on to GoalsItemViewModel. SetData
 * resets visual state only when a different quest or type arrives, resolves services on first use,
 * then branches on the type. For ribbons, Update ticks a RemainingServerTime every frame. The
 * countdown targets ClaimDate while the event is ongoing and EndDate during the claim period, and
 * on expiry the item stops ticking and invokes the data's OnQuestUpdate callback. This item owns
 * the ribbon texture handle and unloads it on reset, on a path change and on destroy.
 */
namespace Branevia.Pepe.Business.UI.Goals
{
    using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
    using Branevia.Pepe.Common.DownloadableAsset;
    using Branevia.Pepe.Common.Localization;
    using Branevia.Pepe.Common.MVVM;
    using Branevia.Pepe.Common.MVVM.Bindings;
    using Branevia.Pepe.Common.Util;
    using Branevia.Pepe.Core.PepePlatform.Facade;
    using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;
    using Branevia.Pepe.source.Business.UI;
    using UnityEngine;

    public class EventQuestsItemViewModel : GoalsItemViewModel
    {
        private const string _questCompletedTitleLocKey = "event_quest_congratulation_loc_key";

        /// <summary>
        /// Inspector-set values written into CardSize. _questSize is used for quest and completed
        /// cards, _ribbonSize for ribbons.
        /// </summary>
        [SerializeField]
        private float _questSize;

        [SerializeField]
        private float _ribbonSize;

        public PropertyBinding<bool> HasDescription = new PropertyBinding<bool>();
        public PropertyBinding<bool> IsRibbon = new PropertyBinding<bool>();

        public PropertyBinding<bool> BonusAnimParam = new PropertyBinding<bool>();
        public PropertyBinding<bool> EnableBonusCta = new PropertyBinding<bool>();
        public PropertyBinding<bool> IsClaimPeriod = new PropertyBinding<bool>();
        public PropertyBinding<bool> ResetAnimation = new PropertyBinding<bool>();

        public PropertyBinding<Color> RibbonColor = new PropertyBinding<Color>();
        public PropertyBinding<RawImageBindingSetup> RibbonIcon = new PropertyBinding<RawImageBindingSetup>();

        public PropertyBinding<string> BonusQuestCtaText = new PropertyBinding<string>();
        public PropertyBinding<string> EndsInTimer = new PropertyBinding<string>();
        public PropertyBinding<string> EventGroupHeaderText = new PropertyBinding<string>();
        public PropertyBinding<float> CardSize = new PropertyBinding<float>();

        /// <summary>
        /// Created on the first SetData. Update reaches Tick only when IsRibbon is true, which
        /// SetRibbonData sets after that creation, so Update never calls Tick before this exists.
        /// </summary>
        private RemainingServerTime _remainingTime;
        private LocalizationService _localizationService;
        private GlobalTimeFacade _globalTimeFacade;

        private EventQuestItemViewModelData _viewData;

        /// <summary>
        /// Stops Update from ticking. It is set when a deadline has passed or the item is hidden,
        /// and cleared only by SetRibbonData.
        /// </summary>
        private bool _finished;
        private bool _initialized;
        /// <summary>
        /// True when server time was before ClaimDate at the last UpdateClaimPeriod.
        /// CheckTimerFinished uses it to choose which deadline to test.
        /// </summary>
        private bool _onGoingEventQuest;
        /// <summary>
        /// Lets SetRibbonImage skip reloading when the same path arrives again.
        /// </summary>
        private string _currentRibbonIconPath;
        private IDownloadableAsset<Texture2D> _ribbonIconDownloadableHandle;

        /// <summary>
        /// Restores the default animation and visibility bindings and releases the ribbon texture.
        /// It runs only when the item is reused for a different quest or type.
        /// </summary>
        private void Reset()
        {
            ResetAnimation.Value = true;
            NormalAnimParam.Value = false;
            BonusAnimParam.Value = false;
            HasDescription.Value = false;
            EnableBonusCta.Value = false;
            IsRibbon.Value = false;
            BonusQuestCtaText.Value = null;
            AlphaCanvasGroup.Value = 1;
            UnloadRibbonImage();
        }

        private void UnloadRibbonImage()
        {
            if (_ribbonIconDownloadableHandle != null)
            {
                _ribbonIconDownloadableHandle.Unload();
                _ribbonIconDownloadableHandle = null;
            }

            _currentRibbonIconPath = null;
            RibbonIcon.Value = RawImageBindingSetup.Off;
        }

        public override void SetData(object data)
        {
            // Data that is not event quest data goes straight to the base card logic, untouched.
            if (!(data is EventQuestItemViewModelData))
            {
                base.SetData(data);
                return;
            }

            var oldQuest = _viewData.Quest;
            var oldType = _viewData.ItemType;
            _viewData = (EventQuestItemViewModelData) data;

            // Re-sending the same quest with the same type keeps the current animation state and
            // loaded icon. A change of either one triggers Reset first.
            if (oldQuest != _viewData.Quest || oldType != _viewData.ItemType)
            {
                Reset();
            }

            // Services and the server-time countdown are resolved once per item and reused across
            // later SetData calls.
            if (!_initialized)
            {
                _initialized = true;
                _localizationService = Frictionless.ServiceFactory.Instance.Resolve<LocalizationService>();
                _globalTimeFacade = Frictionless.ServiceFactory.Instance.Resolve<GlobalTimeFacade>();
                _remainingTime = new RemainingServerTime(_globalTimeFacade);
            }

            switch (_viewData.ItemType)
            {
                case EventQuestItemViewModelData.ViewItemType.Ribbon:
                    SetRibbonData();
                    break;
                case EventQuestItemViewModelData.ViewItemType.CompletedQuest:
                    SetCompletedQuest();
                    break;
                // Covers every type other than Ribbon and CompletedQuest, including BonusQuest.
                // Card flags are set before base.SetData fills the common quest bindings.
                default:
                    SetCardData();
                    base.SetData(_viewData.Quest);
                    break;
            }
        }

        private void SetCompletedQuest()
        {
            NormalAnimParam.Value = true;
            // The completed card keeps the quest card size but sets the canvas group alpha to 0.
            AlphaCanvasGroup.Value = 0;
            CardSize.Value = _questSize;
            IsFinished.Value = true;
            Name.Value = LocalizedText(_questCompletedTitleLocKey);
        }

        private string LocalizedText(string locKey)
        {
            // A null or empty key yields an empty string instead of a localization lookup.
            return !string.IsNullOrEmpty(locKey) ? _localizationService.Localize(locKey) : string.Empty;
        }

        private void SetCardData()
        {
            CardSize.Value = _questSize;
            HasDescription.Value = true;

            var isBonusQuest = _viewData.ItemType == EventQuestItemViewModelData.ViewItemType.BonusQuest;
            BonusAnimParam.Value = isBonusQuest;
            if (isBonusQuest)
            {
                BonusQuestCtaText.Value = LocalizedText(_viewData.EventQuestInfo.BonusQuestCTAText);
                // The bonus call-to-action is enabled only while the quest is still Available.
                EnableBonusCta.Value = _viewData.Quest.State == EGoalQuestState.Available;
            }
            else
            {
                EnableBonusCta.Value = false;
            }
        }

        private void SetRibbonData()
        {
            _finished = false;

            CardSize.Value = _ribbonSize;
            IsRibbon.Value = true;
            RibbonColor.Value = _viewData.EventQuestInfo.RibbonColor;
            SetRibbonImage(_viewData.EventQuestInfo.RibbonImagePath);
            EventGroupHeaderText.Value = LocalizedText(_viewData.EventQuestInfo.EventGroupHeaderText);
            UpdateClaimPeriod();
        }

        private void SetRibbonImage(string imagePath)
        {
            // Also returns when both paths are null. After an unload the stored path is null, so a
            // null path leaves the icon Off without reloading.
            if (_currentRibbonIconPath == imagePath)
            {
                return;
            }

            // The previous handle is released before any new load. An empty path ends with the
            // icon Off.
            UnloadRibbonImage();
            if (string.IsNullOrEmpty(imagePath))
            {
                return;
            }

            _currentRibbonIconPath = imagePath;
            // The icon shows Loading until OnRibbonIconDownloadFinished replaces it.
            RibbonIcon.Value = RawImageBindingSetup.Loading;
            _ribbonIconDownloadableHandle = DownloadableAssetSystem.Instance.LoadAsset(_currentRibbonIconPath, DownloadableAssetConversion.ToTexture2D, OnRibbonIconDownloadFinished);
        }

        private void OnRibbonIconDownloadFinished(IDownloadableAsset<Texture2D> downloadableAsset)
        {
            // A download without an asset turns the icon Off rather than leaving it in Loading.
            RibbonIcon.Value = new RawImageBindingSetup(downloadableAsset.Asset == null ? ERawImageBindingState.Off : ERawImageBindingState.On, downloadableAsset.Asset);
        }

        protected override bool CanShowNextQuest(DailyGoalOrQuestInfo _nextQuest)
        {
            if (!_initialized)
            {
                return false;
            }

            // Because && binds tighter than ||, this rejects a null quest or any state other than
            // Available and Claimable.
            if (_nextQuest == null || _nextQuest.State != EGoalQuestState.Available && _nextQuest.State != EGoalQuestState.Claimable)
            {
                return false;
            }

            return _globalTimeFacade.ServerTime() < _viewData.EventQuestInfo.ClaimDate;
        }

        /// <summary>
        /// Before ClaimDate, the event is ongoing and counts down to ClaimDate. From ClaimDate up
        /// to EndDate it is the claim period and counts down to EndDate. For example, during the
        /// claim period a ribbon whose quest is not Claimable is hidden. After EndDate the ribbon
        /// is always hidden.
        /// </summary>
        private void UpdateClaimPeriod()
        {
            var now = _globalTimeFacade.ServerTime();
            _onGoingEventQuest = now < _viewData.EventQuestInfo.ClaimDate;
            IsClaimPeriod.Value = !_onGoingEventQuest;
            _remainingTime.SetDateTimeReference(IsClaimPeriod.Value ? _viewData.EventQuestInfo.EndDate : _viewData.EventQuestInfo.ClaimDate);
            _finished = now > _viewData.EventQuestInfo.EndDate;

            // Deactivating the GameObject hides the item, and _finished keeps Update from ticking
            // it.
            if (_finished || (IsClaimPeriod.Value && _viewData.Quest != null && _viewData.Quest.State != EGoalQuestState.Claimable))
            {
                _finished = true;
                gameObject.SetActive(false);
                return;
            }

            // Writes the timer text only when time remains. Otherwise EndsInTimer keeps its
            // previous value.
            if (_remainingTime.RemainingSecs > 0)
            {
                EndsInTimer.Value = TimeFormat.FormatTime(Mathf.CeilToInt(_remainingTime.RemainingSecs), _localizationService);
            }
        }

        /// <summary>
        /// Runs when the displayed countdown reaches zero and checks the real server time against
        /// the current phase's deadline. At exactly ClaimDate the event still counts as ongoing
        /// (&lt;=), but at exactly EndDate it is finished (&lt;). If the deadline has not passed,
        /// _finished stays false and ticking continues.
        /// </summary>
        private void CheckTimerFinished()
        {
            var now = _globalTimeFacade.ServerTime();
            if (_onGoingEventQuest)
            {
                if (now <= _viewData.EventQuestInfo.ClaimDate)
                {
                    return;
                }

                _finished = true;
                // OnQuestUpdate is optional. When present, it lets the owner of the data react
                // once the item has finished.
                _viewData.OnQuestUpdate?.Invoke();
            }
            else
            {
                if (now < _viewData.EventQuestInfo.EndDate)
                {
                    return;
                }

                _finished = true;
                _viewData.OnQuestUpdate?.Invoke();
            }
        }

        public void Update()
        {
            if (_finished)
            {
                return;
            }

            // Only ribbons run a countdown, and a frame continues only when Tick returns true.
            if (!IsRibbon.Value || !_remainingTime.Tick())
            {
                return;
            }

            // Rounding up shows 0.2 seconds remaining as 1. Only at 0 or below is the finish check
            // run.
            var secs = Mathf.CeilToInt(_remainingTime.RemainingSecs);
            if (secs <= 0)
            {
                EndsInTimer.Value = string.Empty;
                CheckTimerFinished();
                return;
            }

            EndsInTimer.Value = TimeFormat.FormatTime(secs, _localizationService);
        }

        /// <summary>
        /// Releases the ribbon texture handle so it is not held after the item is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            UnloadRibbonImage();
        }
    }
}
