/*
 * Drives one campaign chapter card: it shows the chapter's star progress, notification badge,
 * description and, for chapters with a weekday unlock requirement, either a live countdown or a
 * list of the weekdays the chapter opens. SetData stores the chapter, drops any running countdown
 * and clears the cached day, and OnShow then recomputes every binding from that chapter. The
 * countdown is an AutomaticClockHelper that writes into Timer and calls OnTimeFinished at zero,
 * which flips Unlocked to false. The weekday list is rebuilt only when the calendar day changes,
 * and WeekdayDistanceSorter orders it from the nearest upcoming day.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Business.Manager.NotificationBadge.Campaign;
using Branevia.Pepe.Business.UI.GameModes.Campaign;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes.Requirements;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using UnityEngine;
using Branevia.Pepe.Common.Util;

namespace Branevia.Pepe.Business.UI.GameModes.Campaign
{
    public class ChapterCardViewModel : BaseCampaignCardViewModel
    {
        /// <summary>
        /// Set by SetData; stays null when the data is not a ChapterInfo, and every override below
        /// then falls back to an empty or false result.
        /// </summary>
        private ChapterInfo _chapter;

        public PropertyBinding<String> Description;

        public PropertyBinding<Boolean> HasTimer;
        public PropertyBinding<String> Timer;
        public PropertyBinding<String> TimerText;

        public PropertyBinding<IEnumerable<string>> NotificationBadge;

        private const String _locChapterStartsIn = "chapter_opens_in";
        private const String _locChapterEndsIn = "chapter_ends_in";
        private const String _locWinLimitReached = "campaign_daily_challenges_no_attemps_available";

        private AutomaticClockHelper _clockHelper;
        /// <summary>
        /// Day of the month when the weekday list was last built. The -1 can never match a real
        /// day, so the next OnShow always rebuilds the list.
        /// </summary>
        private Int32 _presentDay = -1;

        public ChapterCardViewModel()
        {

        }

        public override void SetData(object data)
        {
            // Stops any countdown from the previous chapter before new data arrives, so an old
            // timer cannot keep writing into Timer or relock this card.
            DisposeClockHelper();

            base.SetData(data);
            
            _chapter = data as ChapterInfo;
            _presentDay = -1;
        }


        /// <summary>
        /// Disposes the countdown so it does not keep running while this object is disabled.
        /// </summary>
        private void OnDisable()
        {
            DisposeClockHelper();
        }

        private void DisposeClockHelper()
        {
            if (_clockHelper != null)
            {
                _clockHelper.Dispose();
                _clockHelper = null;
            }
        }


        /// <summary>
        /// Called by the clock helper when the countdown reaches zero. The chapter's open window
        /// has passed, so the card becomes locked.
        /// </summary>
        private void OnTimeFinished()
        {
            Unlocked.Value = false;
        }
        protected override GIBaseItem GetAssetMappingSource()
        {
            return _chapter != null ? _chapter.GameItem : null;
        }

        protected override bool IsLocked()
        {
            return _chapter != null && !_chapter.Status.Enabled;
        }

        protected override string GetFormattedStarProgress()
        {
            // For example, 7 earned stars out of 12 gives "7/12".
            return _chapter != null ? string.Format("{0}/{1}", _chapter.EarnedStars, _chapter.TotalStars) : string.Empty;
        }

        static Comparison<DayOfWeek> weekdayDistanceSorter = WeekdayDistanceSorter;

        /// <summary>
        /// Orders weekdays by how many days ahead of today they fall, counting today as 0 and
        /// wrapping past Saturday. For example, on a Wednesday, Friday maps to 2 and Monday maps to
        /// 1+7-3=5, so Friday sorts first.
        /// </summary>
        private static Int32 WeekdayDistanceSorter(DayOfWeek x, DayOfWeek y)
        {
            DayOfWeek now = DateTime.Now.DayOfWeek;
            x = (DayOfWeek)((x < now) ? (Int32)x + 7 - (Int32)now : (Int32)x - (Int32)now);
            y = (DayOfWeek)((y < now) ? (Int32)y + 7 - (Int32)now : (Int32)y - (Int32)now);

            if(x > y)
            {
                return 1;
            }
            else if(x < y)
            {
                return -1;
            }
            return 0;
        }

        public override void OnShow()
        {
            base.OnShow();

            if (_chapter != null)
            {
                AssetFacade assets = ServiceFactory.Instance.Resolve<AssetFacade>();
                LocalizationService services = ServiceFactory.Instance.Resolve<LocalizationService>();
                if (_chapter.Status.Enabled)
                {
                    // Only enabled chapters get a badge. Locked ones clear it to null below.
                    var notificationBadgeValue = NotificationBadgeManager.Instance.GetNotificationValue<ChapterNotificationBadgeNode>(_chapter.ChapterId);

                    NotificationBadge.Value = InGameNotificationUtils.FormatSingle(notificationBadgeValue);
                }
                else
                {
                    NotificationBadge.Value = null;
                }
                if (_chapter.GameItem.GetUnlockRequirement(ELockReason.LockedByDay) != null)
                {
                    // Weekday-gated chapters use the win-limit key once no completions remain.
                    // Other chapters show either their description or the description of their
                    // first lock reason.
                    Description.Value = _chapter.ChallengeRemainingCompletions > 0 ? LocalizationFacade.GetLocalizationKey<GIChapter>(_chapter.GameItem, "DESCRIPTION", assets, EAssetType.DescriptionKey) : _locWinLimitReached;
                }
                else
                {
                    Description.Value = _chapter.Status.Enabled ? LocalizationFacade.GetLocalizationKey<GIChapter>(_chapter.GameItem, "DESCRIPTION", assets, EAssetType.DescriptionKey) : _chapter.GameItem.GetFirstUnlockRequirement(_chapter.Status.LockReasons).GetLockDescription();
                }

                WeekDayRequirement requirement = _chapter.GameItem.GetUnlockRequirement(ELockReason.LockedByDay) as WeekDayRequirement;
                if (requirement != null)
                {
                    HasTimer.Value = true;
                    // "Opens in" while the day lock is still active, "ends in" once the chapter is
                    // open.
                    TimerText.Value = services.Localize(_chapter.Status.LockReasons.Contains(ELockReason.LockedByDay) ? _locChapterStartsIn : _locChapterEndsIn);

                    if (Unlocked.Value)
                    {
                        int remainingTime = requirement.RemainingTimeToChange();
                        // Only the first OnShow with time left starts a clock, so showing the card
                        // again reuses the running helper instead of stacking new ones.
                        if (_clockHelper == null && remainingTime > 0)
                        {
                            _clockHelper = new AutomaticClockHelper(Timer, OnTimeFinished);
                            _clockHelper.SetRemainingTime(remainingTime);
                            _clockHelper.Start();
                        }

                        // Negative remaining time is clamped so the text never shows a negative
                        // duration.
                        Timer.Value = TimeFormat.FormatTime(Mathf.Max(0, remainingTime), services);
                    }
                    else
                    {
                        DateTime date = DateTime.Now;
                        if (date.Day != _presentDay)
                        {
                            _presentDay = date.Day;

                            // Sorts the requirement's own list in place, so the nearest upcoming
                            // day comes first.
                            requirement.DaysAvailable.Sort(weekdayDistanceSorter);

                            Timer.Value = null;

                            // The Hours part of the local offset from UTC. It is negative when
                            // local time is behind UTC.
                            int shift = (DateTime.Now - DateTime.UtcNow).Hours;
                            for (Int32 i = 0; i < requirement.DaysAvailable.Count; ++i)
                            {
                                Int32 day = (Int32)requirement.DaysAvailable[i];
                                if (shift < 0)
                                {
                                    // When local time is behind UTC, each listed day is moved back
                                    // by one, and Sunday (0) wraps to Saturday (6).
                                    --day;
                                    day = (day < 0) ? 6 : day;
                                }
                                if (string.IsNullOrEmpty(Timer.Value))
                                {
                                    // Builds the comma-separated list from keys such as
                                    // "monday_small", one per available day.
                                    Timer.Value = services.Localize(((DayOfWeek)day).ToString().ToLower() + "_small");
                                }
                                else
                                {
                                    Timer.Value += ", " + services.Localize(((DayOfWeek)day).ToString().ToLower() + "_small");
                                }
                            }
                        }
                    }
                }
                else
                {
                    HasTimer.Value = false;
                }
            }
        }
  
        public void OnClick()
        {
            // Hands the chapter to the battle mode facade even when _chapter is null.
            ServiceFactory.Instance.Resolve<BattleModeFacade>().SelectChapter(_chapter);
        }
    }
}
