// Stand-in for the Google Play Games plug-in's BasicApi types that the plug-in's own files in src name; see README.md.
namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public bool IsRequestingAuthCode { get; private set; }

        public bool IsForcingRefresh { get; private set; }

        public class Builder
        {
            private readonly PlayGamesClientConfiguration _configuration = new PlayGamesClientConfiguration();

            public Builder RequestServerAuthCode(bool forceRefresh)
            {
                _configuration.IsRequestingAuthCode = true;
                _configuration.IsForcingRefresh = forceRefresh;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                // Build returns the builder's single configuration, so builder calls made after
                // Build still change it. The plug-in's Build makes a new configuration from the
                // builder instead.
                return _configuration;
            }
        }
    }

    public enum CommonStatusCodes
    {
        Success = 0,
        SignInRequired = 4,
        NetworkError = 7,
        InternalError = 8,
        Error = 13,
        Timeout = 15,
        Canceled = 16,
    }

    public enum ResponseStatus
    {
        Success = 1,
        InternalError = -2,
        VersionUpdateRequired = -4,
        Timeout = -5,
    }

    public class PlayerStats
    {
    }
}

namespace GooglePlayGames.BasicApi.Events
{
    public interface IEvent
    {
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation
    {
    }

    public class TurnBasedMatch
    {
    }
}

namespace GooglePlayGames.BasicApi.Nearby
{
    public struct EndpointDetails
    {
    }
}

namespace GooglePlayGames.BasicApi.Quests
{
    public enum QuestState
    {
        Open = 2,
        Accepted = 3,
        Completed = 4,
        Expired = 5,
        Failed = 6,
    }

    public enum MilestoneState
    {
        Claimed = 4,
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public interface ISavedGameMetadata
    {
    }

    public struct SavedGameMetadataUpdate
    {
    }
}

namespace Com.Google.Android.Gms.Common.Api
{
    public class Status
    {
    }

    public interface PendingResult<R>
    {
    }

    public interface GoogleApiClient
    {
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public interface PlayerStats
    {
    }

    public class Stats_LoadPlayerStatsResultObject
    {
    }
}
