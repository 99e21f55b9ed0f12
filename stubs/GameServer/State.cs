// Stand-in for the game's server: its accounts (kept in a JSON file), the sessions they log in to, and the clock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Pepe.Client.Services.Transport.Account.Authentication.V1.Login;
using Pepe.Client.Services.Transport.Data.Game.Item.Store.Log.Conversion;
using Pepe.Client.Services.Transport.Data.Game.Item.Store.Log.Transaction;
using Pepe.Client.Services.Transport.Data.Player.Item.BattleLog;
using Pepe.Client.Services.Transport.Inbox;
using Pepe.Client.Services.Transport.Model;
using Pepe.Client.Services.Transport.PlayerModel;
using Pepe.Client.Services.Transport.quests;
using Pepe.Client.Services.Transport.SoloCrate;

namespace GameServer
{
    /// <summary>A registered player: the credentials the game keeps, the device it registered from, and the player's models.</summary>
    public sealed class Account
    {
        public string Owner;
        public string Login;
        public string Password;
        public string DeviceId;
        public string Name;
        public string ActiveTitle;
        /// <summary>Whether the player takes push notifications, and the device's token for them.</summary>
        public bool NotificationsEnabled;
        public string PushNotificationToken;
        public TListPlayerModelsResponse Models;
        /// <summary>The shared models (crates shared with the player's alliance) that the player sees.</summary>
        public TListSharedModelsResponse SharedModels = new TListSharedModelsResponse();
        /// <summary>The player's daily, side and event quests (none until the server gives some).</summary>
        public List<TQuestInfo> DailyQuests = new List<TQuestInfo>();
        public List<TQuestInfo> SideQuests = new List<TQuestInfo>();
        public List<TQuestInfo> EventQuests = new List<TQuestInfo>();
        /// <summary>The crates stolen from the player's banks: the thief's id, by the bank's player item id.</summary>
        public Dictionary<string, string> StolenCrates = new Dictionary<string, string>();
        /// <summary>The battles fought against the player's defense, and the ids of those whose reward was claimed.</summary>
        public List<TPlayerCompetitivePlayDefenseLogEntry> DefenseLogs = new List<TPlayerCompetitivePlayDefenseLogEntry>();
        public List<string> ClaimedDefenseLogs = new List<string>();

        // PvP (Pvp.cs).
        /// <summary>The matchmaking refreshes used since the player's last battle.</summary>
        public int MatchmakingRefreshes;
        /// <summary>The raid being fought: its target's id, and the id of the crate at stake (null: none).</summary>
        public string RaidTarget;
        public string RaidCrate;
        /// <summary>The player's characters (their player item ids) that fought its last raid; null before the first.</summary>
        public List<string> LastBattleCharacters;

        // Goals, leaderboards and the inbox (Goals.cs, Leaderboards.cs, Inbox.cs).
        /// <summary>The header of the daily quests and the UTC day they were given for (null: none given yet).</summary>
        public TQuestInfo DailyQuestHeader;
        public string DailyQuestsDay;
        /// <summary>The titles of the quests the player claimed, the latest last.</summary>
        public List<string> ClaimedQuests = new List<string>();
        /// <summary>The player's inbox (null until the player first looks: then a new player's messages from the data).</summary>
        public List<TInboxMessage> Inbox;
        /// <summary>The league the player was last told of, the highest reached then, the highest ever, and the promotions claimed.</summary>
        public int ToldLeague;
        public int ToldMaxLeague;
        public int MaxLeague;
        public List<string> ClaimedPromotions = new List<string>();
        /// <summary>The most trophies the player held, as last counted (its profile shows them).</summary>
        public int HighestTrophies;
        /// <summary>The points the player made in each event leaderboard's instance, by instance id.</summary>
        public Dictionary<string, int> EventPoints = new Dictionary<string, int>();

        // The store (Store.cs).
        /// <summary>The player's purchase logs, and the app store transactions already delivered.</summary>
        public List<TStorePurchaseConversionLog> ConversionLogs = new List<TStorePurchaseConversionLog>();
        public List<TStorePurchaseTransactionLog> PurchaseLogs = new List<TStorePurchaseTransactionLog>();
        public List<string> Receipts = new List<string>();

        /// <summary>The bank: the solo star crate's round (stars earned in it, tiers claimed, its end); none before the first ask.</summary>
        public TPlayerSoloCrateStatus SoloCrate;

        // The campaigns (Campaign.cs).
        /// <summary>The player's progress on each stage played, by stage id, and the stage being fought.</summary>
        public Dictionary<string, StageProgress> Stages = new Dictionary<string, StageProgress>();
        public string StartedStage;

        /// <summary>Analytics: the maker's analytics token of the player's device (RegisterTitanDeviceToken).</summary>
        public string TitanDeviceToken;
        // Profile and social (Profile.cs, Social.cs).
        /// <summary>The name changes bought in the current reset period, and when its first one was (0: none).</summary>
        public int NameChanges;
        public long FirstNameChange;
        /// <summary>The id of the social profile (Google Play, Game Center, Facebook) bound to the account, null when none.</summary>
        public string SocialId;
    }

    /// <summary>A stage's most stars won, and its wins in the campaign's period that they were counted in.</summary>
    public sealed class StageProgress
    {
        public int Stars;
        public int Wins;
        public long Period;
    }

    public sealed class State
    {
        private readonly string _file;
        private readonly Content _content;
        private readonly Dictionary<string, Account> _sessions = new Dictionary<string, Account>(StringComparer.Ordinal);
        private readonly Random _random = new Random();

        public State(string file, Content content)
        {
            _file = file;
            _content = content;
            if (_file != null && File.Exists(_file))
            {
                Accounts = JsonConvert.DeserializeObject<List<Account>>(File.ReadAllText(_file));
            }
        }

        public List<Account> Accounts { get; private set; } = new List<Account>();

        /// <summary>Analytics (the maker's analytics stand-in), kept while the server runs: each install's device token, and the event batches taken.</summary>
        public readonly Dictionary<string, string> AnalyticsDevices = new Dictionary<string, string>();
        public readonly List<Cymetec.EventBatch> AnalyticsBatches = new List<Cymetec.EventBatch>();

        /// <summary>Milliseconds since 1970 (UTC): the server time of every answer.</summary>
        public long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        /// <summary>A new account with fresh credentials, its player made from the data folder's new player.</summary>
        public Account Register(string deviceId)
        {
            var account = new Account
            {
                Owner = Guid.NewGuid().ToString("N"),
                Login = "device_" + Guid.NewGuid().ToString("N").Substring(0, 12),
                Password = Guid.NewGuid().ToString("N"),
                DeviceId = deviceId,
                Name = "Player" + _random.Next(10000, 100000),
                Models = _content.NewPlayer()
            };
            Accounts.Add(account);
            return account;
        }

        /// <summary>The account that the credentials name, or null when none has them.</summary>
        public Account Find(TCredentials credentials)
        {
            return credentials == null
                ? null
                : Accounts.FirstOrDefault(a => a.Owner == credentials.Owner && a.Login == credentials.Login && a.Password == credentials.Password);
        }

        /// <summary>A new access token for the account; the older ones stay valid.</summary>
        public string OpenSession(Account account)
        {
            string token = Guid.NewGuid().ToString("N");
            _sessions[token] = account;
            return token;
        }

        public Account BySession(string token)
        {
            Account account;
            return token != null && _sessions.TryGetValue(token, out account) ? account : null;
        }

        public void Save()
        {
            if (_file == null) return;
            string folder = Path.GetDirectoryName(Path.GetFullPath(_file));
            Directory.CreateDirectory(folder);
            File.WriteAllText(_file, JsonConvert.SerializeObject(Accounts, Formatting.Indented));
        }
    }
}
