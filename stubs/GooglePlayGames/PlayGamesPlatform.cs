// Stand-in for the Google Play Games plug-in (PlayGamesPlatform, sign-in): no Play Games services here, so sign-in never succeeds; see README.md.
using System;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform _instance;

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get { return _instance ?? (_instance = new PlayGamesPlatform(null)); }
        }

        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration)
        {
            _instance = new PlayGamesPlatform(configuration);
        }

        public static PlayGamesPlatform Activate()
        {
            // Only returns the instance. The plug-in's Activate also makes it Social.Active, but
            // this stub leaves Social.Active alone.
            return Instance;
        }

        private PlayGamesPlatform(BasicApi.PlayGamesClientConfiguration configuration)
        {
            Configuration = configuration;
            localUser = new PlayGamesLocalUser(this);
        }

        public BasicApi.PlayGamesClientConfiguration Configuration { get; private set; }

        public PlayGamesLocalUser localUser { get; private set; }

        /// <summary>Always answers false: there is no Play Games account to sign in with.</summary>
        public void Authenticate(Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }

        public bool IsAuthenticated()
        {
            return false;
        }

        public void SignOut()
        {
        }

        public string GetUserId()
        {
            return string.Empty;
        }

        public string GetUserDisplayName()
        {
            return string.Empty;
        }

        public string GetServerAuthCode()
        {
            return null;
        }

        public void GetServerAuthCode(Action<BasicApi.CommonStatusCodes, string> callback)
        {
            // Always answers SignInRequired with no code. The plug-in hands a signed-in player's
            // code to the callback.
            callback(BasicApi.CommonStatusCodes.SignInRequired, null);
        }

        public void GetAnotherServerAuthCode(bool reAuthenticateIfNeeded, Action<string> callback)
        {
            callback(null);
        }
    }

    public class PlayGamesLocalUser
    {
        private readonly PlayGamesPlatform _platform;

        internal PlayGamesLocalUser(PlayGamesPlatform platform)
        {
            _platform = platform;
        }

        public void Authenticate(Action<bool> callback)
        {
            _platform.Authenticate(callback);
        }
    }

    public class PlayGamesUserProfile
    {
        internal PlayGamesUserProfile(string displayName, string playerId, string avatarUrl)
        {
            userName = displayName;
            id = playerId;
            AvatarURL = avatarUrl;
        }

        public string userName { get; private set; }

        public string id { get; private set; }

        public string AvatarURL { get; private set; }
    }

    public interface TokenClient
    {
    }
}

namespace GooglePlayGames.OurUtils
{
    public static class PlatformUtils
    {
        /// <summary>Play Games services are not installed on this machine.</summary>
        public static bool Supported
        {
            get { return false; }
        }
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration
    {
    }
}
