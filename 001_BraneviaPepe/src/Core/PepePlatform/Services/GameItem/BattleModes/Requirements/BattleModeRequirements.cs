/*
 * Defines the campaign-item requirements for characters, leagues, prior items and weekdays, each
 * built around a parent campaign item passed to the base class. Each requirement reports a lock
 * reason through GetLockType and answers HasChanged for an unlock status and an untyped data
 * object. HasChanged returns false whenever the data is not of the type that requirement expects.
 * The league and weekday checks read live state from services resolved through
 * ServiceFactory.Instance on each call, so the answers follow current inventory, leaderboard and
 * server time.
 */
using Pepe.Client.Services.Transport.Data.Game.Item.Battle.Campaign.V2;

#pragma warning disable 1591

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes.Requirements
{
    using System.Collections.Generic;
    using System;

    using Business.Gameplay.Inventory.Campaign;

    using Common.Localization;

    using Facade;
    using Facade.Leaderboards;

    using Frictionless;

    using Business.Gameplay.Inventory;

    using Leaderboards;

    /// <summary>
    /// Holds how many characters from a list must be available.
    /// </summary>
    public class CharacterRequirement : BaseRequirement
    {
        public CharacterRequirement(GIBaseCampaignItem parent, TCharacterRequirement obj)
            : base(parent)
        {
            AmountRequired = obj.AmountRequired;
            RequiredCharacters = obj.RequiredCharacters;
        }

        public int AmountRequired { get; private set; }

        public List<string> RequiredCharacters { get; private set; }

        public override ELockReason GetLockType()
        {
            return ELockReason.MissingCharacter;
        }

        /// <summary>
        /// Counts each listed id that equals the incoming character's ItemId or that the inventory
        /// returns an item for, and stops at the required amount. For example, with AmountRequired
        /// 2 and the list [A, B, C], if B arrives and the inventory holds A, then A counts 1, B
        /// counts 2, and the result is true.
        /// </summary>
        public override bool HasChanged(UnlockStatus status, object data)
        {
            var inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
            var playerCharacter = data as PlayerItemCharacter;
            var count = 0;

            if (playerCharacter != null)
            {
                for (var i = 0; i < RequiredCharacters.Count; i++)
                {
                    if (RequiredCharacters [i].Equals(playerCharacter.ItemId) ||
                        (inventory.GetItem(RequiredCharacters [i]) != null))
                    {
                        // The count is raised before the comparison, so even an AmountRequired of
                        // zero or less needs one match.
                        if (++count >= AmountRequired)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }


        public override string GetLockDescription()
        {
            // Appends the parent item's name in lower case to the base key, separated by an
            // underscore.
            return string.Format("{0}_{1}", base.GetLockDescription(), _parent.Name.ToLower());
        }
    }

    public class LeagueRequirement : BaseRequirement
    {
        private readonly string _leagueId;

        public LeagueRequirement(GIBaseCampaignItem parent, string leagueId)
            : base(parent)
        {
            _leagueId = leagueId;
        }


        public override ELockReason GetLockType()
        {
            return ELockReason.BelowLeague;
        }

        /// <summary>
        /// Localizes the base key and formats it with the player's trophies as argument 0 and the
        /// league's minimum rank trophies as argument 1.
        /// </summary>
        public override string GetLockDescription()
        {
            var localization = ServiceFactory.Instance.Resolve<LocalizationService>();
            var lbFacade = ServiceFactory.Instance.Resolve<LeaderboardFacade>();
            var inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();

            var playerTrophies = inventory.Currency.Trophy;
            var league = lbFacade.GetLeague(_leagueId);
            // If the league id is unknown, the player's own trophy count is used as the target.
            var leagueTrophies = league != null ? league.MinRankTrophies : playerTrophies;

            return string.Format(localization.Localize(base.GetLockDescription()), playerTrophies, leagueTrophies);
        }

        /// <summary>
        /// When the status is enabled, it is a change if this league is the player's next league or
        /// its index is greater than the current league's index. When disabled, it is a change if
        /// the player is in this league or its index is smaller than the current one.
        /// </summary>
        public override bool HasChanged(UnlockStatus status, object data)
        {
            var leagueInfo = data as LeaderboardLeagueInfo;
            if (leagueInfo != null)
            {
                if ((status.Enabled && leagueInfo.NextLeagueId.Equals(_leagueId)) ||
                    (!status.Enabled && leagueInfo.LeagueId.Equals(_leagueId)))
                {
                    return true;
                }

                return status.Enabled ? IsBelow(leagueInfo.LeagueId) : IsAbove(leagueInfo.LeagueId);
            }

            return false;
        }

        private bool IsBelow(string league)
        {
            var lbService = ServiceFactory.Instance.Resolve<LeaderboardFacade>();

            return lbService.GetIndexByLeague(_leagueId) > lbService.GetIndexByLeague(league);
        }

        private bool IsAbove(string league)
        {
            var lbService = ServiceFactory.Instance.Resolve<LeaderboardFacade>();

            return lbService.GetIndexByLeague(_leagueId) < lbService.GetIndexByLeague(league);
        }
    }

    public abstract class LevelBasedRequirement : BaseRequirement
    {
        protected LevelBasedRequirement(GIBaseCampaignItem parent, int level)
            : base(parent)
        {
            Level = level;
        }


        public int Level { get; protected set; }
    }

    public class MissingPreviousRequirement : BaseRequirement
    {
        public MissingPreviousRequirement(GIBaseCampaignItem obj)
            : base(obj)
        {
        }

        public override ELockReason GetLockType()
        {
            return ELockReason.MissingPrevious;
        }

        public override bool HasChanged(UnlockStatus status, object data)
        {
            return false;
        }
    }

    public class WeekDayRequirement : BaseRequirement
    {
        /// <summary>
        /// Indexed by the integer value of DayOfWeek, where Sunday is 0 and Saturday is 6.
        /// </summary>
        private readonly bool[] _days = new bool[7];

        public WeekDayRequirement(GIBaseCampaignItem obj, List<TEWeekDays> daysAvailable)
            : base(obj)
        {
            DaysAvailable = new List<DayOfWeek>(daysAvailable.Count);

            for (var i = 0; i < daysAvailable.Count; i++)
            {
                DayOfWeek dayOfWeek;

                switch (daysAvailable [i])
                {
                    case TEWeekDays.EE_WEEK_DAYS_SUNDAY:
                        dayOfWeek = DayOfWeek.Sunday;
                        break;
                    case TEWeekDays.EE_WEEK_DAYS_MONDAY:
                        dayOfWeek = DayOfWeek.Monday;
                        break;
                    case TEWeekDays.EE_WEEK_DAYS_TUESDAY:
                        dayOfWeek = DayOfWeek.Tuesday;
                        break;
                    case TEWeekDays.EE_WEEK_DAYS_WEDNESDAY:
                        dayOfWeek = DayOfWeek.Wednesday;
                        break;
                    case TEWeekDays.EE_WEEK_DAYS_THURSDAY:
                        dayOfWeek = DayOfWeek.Thursday;
                        break;
                    case TEWeekDays.EE_WEEK_DAYS_FRIDAY:
                        dayOfWeek = DayOfWeek.Friday;
                        break;
                    case TEWeekDays.EE_WEEK_DAYS_SATURDAY:
                        dayOfWeek = DayOfWeek.Saturday;
                        break;
                    // Unrecognized values are skipped, so they set no flag and are not added to
                    // DaysAvailable.
                    default:
                        continue;
                }

                _days[(int) dayOfWeek] = true;
                DaysAvailable.Add(dayOfWeek);
            }
        }

        public List<DayOfWeek> DaysAvailable { get; private set; }

        public override ELockReason GetLockType()
        {
            return ELockReason.LockedByDay;
        }

        /// <summary>
        /// Server time is read as milliseconds since the Unix epoch and turned into a UTC weekday.
        /// The result is true when today's availability differs from yesterday's.
        /// </summary>
        public override bool HasChanged(UnlockStatus status, object data)
        {
            var gtFacade = ServiceFactory.Instance.Resolve<GlobalTimeFacade>();
            var serverTime = gtFacade.ServerTime();
            var timeSpan = TimeSpan.FromMilliseconds(serverTime);
            var day = (new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc) + timeSpan).DayOfWeek;

            // With only Monday set, Monday gives true^false = true, Tuesday gives false^true =
            // true, and Wednesday gives false^false = false.
            return _days[(int) day] ^ _days[day == DayOfWeek.Sunday ? 6 : (int) day - 1];
        }

        /// <summary>
        /// Returns seconds until availability next flips at a UTC midnight.
        /// </summary>
        public int RemainingTimeToChange()
        {
            var gtFacade = ServiceFactory.Instance.Resolve<GlobalTimeFacade>();
            var serverTime = gtFacade.ServerTime();
            var rightNow = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc) + TimeSpan.FromMilliseconds(serverTime);

            var day = rightNow.DayOfWeek;
            var lockedState = _days[(int) day];
            var nextStateChange = day;
            // Milliseconds left until the next UTC midnight.
            var remainingTime = 86400000L - serverTime % 86400000L;
            nextStateChange = nextStateChange == DayOfWeek.Saturday ? DayOfWeek.Sunday : nextStateChange + 1;

            // Adds a whole day for each following day whose flag matches today's. If every day
            // matches, the loop stops on reaching today again, which adds six days.
            while (_days[(int) nextStateChange] == lockedState && nextStateChange != day)
            {
                remainingTime += 86400000;
                nextStateChange = nextStateChange == DayOfWeek.Saturday ? DayOfWeek.Sunday : nextStateChange + 1;
            }

            // With only Monday available at Monday 18:00 UTC, the result is 6 hours, or 21600
            // seconds. At Tuesday 18:00 UTC, five false days pass before Monday, giving 6 hours
            // plus 5 days.
            return (int) (remainingTime / 1000);
        }
    }
}
