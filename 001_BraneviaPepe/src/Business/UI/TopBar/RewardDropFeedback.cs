/*
 * Collects per-leaderboard score deltas from a dispatcher, pairs them with each leaderboard's
 * score icon, and raises ShowFeedback once a batch is ready. ProcessFeedback queues deltas into
 * _pendingScores and extends a shared countdown, while LoadIcon reuses a cached sprite or starts
 * an asynchronous download for each newly queued leaderboard. OnUpdate runs every frame and counts
 * down with unscaled time. Once the countdown has elapsed and _loadedIcons holds at least as many
 * entries as _pendingScores has keys, it emits every score, sorted descending within each
 * leaderboard, and clears the batch.
 */
using Branevia.Pepe.Common.Util;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Util;
using Branevia.Pepe.Common.DownloadableAsset;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard;

namespace Branevia.Pepe.Business.UI.TopBar
{
    /// <summary>
    /// Class handling animated reward drop feedback in HUD, e.g. the score displaying +&lt;value&gt;
    /// </summary>
    public class RewardDropFeedback
    {
        private static RewardDropFeedback _instance;

        private readonly List<EventLeaderboardInfo> _eventLeaderboards;
        private readonly EventLeaderboardFacade _eventLeaderboardFacade;
        private const float GlobalScoreDelay = 2.15f;
        /// <summary>
        /// Countdown in seconds that is never reset, only decremented while scores are pending. For
        /// example, if it has fallen to -0.5 while waiting on icons, the next delta adds 2.15,
        /// giving 1.65 seconds until display.
        /// </summary>
        private float _nextDisplay;

        /// <summary>
        /// Holds only leaderboards whose LoadIcon call succeeded. For a new leaderboard the
        /// dispatcher's own list object is stored, so later AddRange calls append to that same
        /// list.
        /// </summary>
        private readonly Dictionary<string /*leaderboardId*/, List<int> /*scores*/> _pendingScores;
        /// <summary>
        /// Gains one entry per completed icon, cached or downloaded, and is compared by count only
        /// against the pending keys.
        /// </summary>
        private readonly List<string> _loadedIcons;
        private readonly Dictionary<string /*leaderboardId*/, Sprite> _spriteCache;

        public static RewardDropFeedback Instance
        {
            get { return _instance ?? (_instance = new RewardDropFeedback()); }
        }

        public event Action<List<EventPoint>, float> ShowFeedback;

        private RewardDropFeedback()
        {
            _pendingScores = new Dictionary<string, List<int>>();
            _loadedIcons = new List<string>();
            _spriteCache = new Dictionary<string, Sprite>();

            _eventLeaderboardFacade = Frictionless.ServiceFactory.Instance.Resolve<EventLeaderboardFacade>();
            EventLeaderboardDeltaDispatcher.Instance.DispatchCallback += ProcessFeedback;

            EventProxy.OnUpdate.AddListener(OnUpdate);
        }

        ~RewardDropFeedback()
        {
            EventLeaderboardDeltaDispatcher.Instance.DispatchCallback -= ProcessFeedback;
            EventProxy.OnUpdate.RemoveListener(OnUpdate);
        }

        private void OnUpdate()
        {
            // With nothing pending the countdown is frozen, so a negative value carries over to
            // the next batch.
            if (_pendingScores.Count <= 0)
            {
                return;
            }

            _nextDisplay -= Time.unscaledDeltaTime;
            if (_nextDisplay > 0.0f)
            {
                return;
            }

            // wait until all downloads are over, not blocking
            if (_loadedIcons.Count < _pendingScores.Count)
            {
                return;
            }

            var points = new List<EventPoint>();
            
            // iterate and order each leaderboard's scores
            foreach (KeyValuePair<string, List<int>> keyPair in _pendingScores)
            {
                var orderScores = keyPair.Value.OrderByDescending(i => i);
                foreach (int score in orderScores)
                {
                    // Every pending key has a sprite entry by now, either from an earlier download
                    // or from OnIconDownload.
                    points.Add(new EventPoint { Img = _spriteCache[keyPair.Key], PointAmount = score.ToString() });
                }
            }

            if (ShowFeedback != null)
            {
                // The delay argument is always 0 when raised from this method.
                ShowFeedback(points, 0);
            }

            // Sprites stay cached after the clear, so a later batch for the same leaderboard takes
            // the cached branch in LoadIcon.
            _pendingScores.Clear();
            _loadedIcons.Clear();
        }

        private void ProcessFeedback(Dictionary<string, List<int>> leaderboardDeltas)
        {
            if (leaderboardDeltas == null || leaderboardDeltas.Count <= 0)
            {
                return;
            }

            var newFeedback = false;
            foreach (KeyValuePair<string, List<int>> keyPair in leaderboardDeltas)
            {
                var id = keyPair.Key;

                // Register next delta feedback and update icons cache
                if (_pendingScores.ContainsKey(id))
                {
                    // An already-queued leaderboard has an icon entry or request, so its scores
                    // are merged without calling LoadIcon again.
                    _pendingScores[id].AddRange(keyPair.Value);
                    newFeedback = true;
                    continue;
                }
                
                // an icon is cached along all feedback for it, if the leaderboard has no config, skip feedback for this update
                if (!LoadIcon(id))
                {
                    continue;
                }

                _pendingScores.Add(id, keyPair.Value);
                newFeedback = true;
            }

            if (newFeedback)
            {
                // The delay is added once per call, however many leaderboards changed.
                _nextDisplay += GlobalScoreDelay;
            }
        }

        private bool LoadIcon(string leaderboardId)
        {
            var info = _eventLeaderboardFacade.GetEventLeaderboardInfo(leaderboardId);
            // Returns false when the leaderboard info or its config is missing, which drops that
            // leaderboard's deltas for this update.
            if (info?.Config == null)
            {
                return false;
            }

            // A cached null sprite does not count, so that leaderboard's icon is downloaded again.
            if (_spriteCache.ContainsKey(leaderboardId) && _spriteCache[leaderboardId] != null)
            {
                _loadedIcons.Add(leaderboardId);
            }
            else
            {
                // Completion is asynchronous; until the callback runs, OnUpdate keeps waiting.
                DownloadableAssetSystem.Instance.LoadAsset(info.Config.ScoreIcon, DownloadableAssetConversion.ToTexture2D, icon => OnIconDownload(leaderboardId, icon));
            }

            return true;
        }

        private void OnIconDownload(string leaderboardId, IDownloadableAsset<Texture2D> icon)
        {
            _loadedIcons.Add(leaderboardId);
            // A null download result passes null to CreateSprite, and each download overwrites the
            // cached entry.
            _spriteCache[leaderboardId] = SpriteHelper.CreateSprite(icon?.Asset);
        }
    }
}
