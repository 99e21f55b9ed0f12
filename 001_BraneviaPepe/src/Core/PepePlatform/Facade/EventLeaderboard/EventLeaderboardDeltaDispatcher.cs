using System;
using System.Collections.Generic;

namespace Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard
{
    /// <summary>
    /// Hands the event leaderboard points that a server response carries (points gained, by event
    /// instance id) to whoever listens: the event leaderboard service and the points feedback.
    /// </summary>
    public class EventLeaderboardDeltaDispatcher
    {
        private static EventLeaderboardDeltaDispatcher _instance;

        public static EventLeaderboardDeltaDispatcher Instance
        {
            get { return _instance ?? (_instance = new EventLeaderboardDeltaDispatcher()); }
        }

        public Action<Dictionary<string, List<int>>> DispatchCallback;

        /// <summary>
        /// A response without points dispatches nothing.
        /// </summary>
        public void Dispatch(Dictionary<string, List<int>> deltas)
        {
            if (deltas == null || deltas.Count == 0 || DispatchCallback == null)
            {
                return;
            }

            DispatchCallback(deltas);
        }
    }
}
