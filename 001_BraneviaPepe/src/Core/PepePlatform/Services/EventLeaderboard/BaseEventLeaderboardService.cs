/*
 * Defines the contract of the event leaderboard sub-service: a readable set of leaderboard infos,
 * a public callback for list changes, and request methods that deliver their results
 * asynchronously through callbacks. A cache lookup by instance id returns results synchronously.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Model;
using Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Core.PepePlatform.Services.EventLeaderboard
{
	public abstract class BaseEventLeaderboardService : IClientSubService
	{
		public System.Action OnEventListHasChanged;

		public abstract IEnumerable<EventLeaderboardInfo> EventLeaderboards { get;  }
        
		public BaseEventLeaderboardService(ClientServices pParent) : base(pParent)
		{
		}

		public abstract void RequestLeaderboards(bool retrieveConfig);
		public abstract void GetTopThreeCompetitors(string instanceId, Action<List<BaseEventLeaderboardCompetitor>> callback);
		public abstract void GetLeaderboardTierCompetitors(string instanceId, int tierIndex, bool isGettingPlayerTier, Action<List<BaseEventLeaderboardCompetitor>, int> callback);
		public abstract void ClaimLeaderboardReward(string instanceId, Action<List<GIItemDropEntity>, long> callback);
		public abstract EventLeaderboardInfo GetLeaderboardInfoFromCache(string instanceId);
	}
}
