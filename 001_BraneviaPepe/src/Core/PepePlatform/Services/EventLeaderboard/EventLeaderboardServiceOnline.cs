/*
 * Keeps the event leaderboards for the online client in step with the backend. Event lists and
 * tier competitor views are fetched through PepePlatformFacade requests and stored in an
 * EventLeaderboardCache. When score deltas arrive from the dispatcher, the cached rankings are
 * adjusted locally instead of being fetched again. A tier view is loaded in two steps: first the
 * tier's top entries, then a second window sized by the event's ViewSize, placed around the player
 * or at one edge of the tier; the two are merged and cached. On errors, callers receive an empty
 * list (or null rewards) and a critical error is reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service.Leaderboards.Event;
using Pepe.Client.Services.Transport.Data.Utils;
using Pepe.Client.Services.Transport.Leaderboards.Event;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.EventLeaderboard
{
	public class EventLeaderboardServiceOnline : BaseEventLeaderboardService
	{
		/// <summary>
		/// Shared by every handler below; holds event infos and per-tier competitor lists keyed by
		/// instance id and zero-based tier index.
		/// </summary>
		private readonly EventLeaderboardCache _cache = new EventLeaderboardCache();

		private IPlayerInventory _inventory;
		/// <summary>
		/// Set while a leaderboard list request is in flight and cleared by its success or error
		/// handler, so RequestLeaderboards calls made in between are dropped.
		/// </summary>
		private bool _retrievingLeaderboardConfigs;

		public EventLeaderboardServiceOnline(ClientServices pParent) : base(pParent)
		{
			_retrievingLeaderboardConfigs = false;
		}

		public override IEnumerable<EventLeaderboardInfo> EventLeaderboards
		{
			get { return _cache.EventLeaderboards.Values; }
		}

		public override void Initialize()
		{
			Status = EStatus.Ready;
			// Every request's third callback calls CacheUpdate on this field, so Initialize must
			// run before any request is made.
			_inventory = _parent.Get<IPlayerInventory>();
		}

		public override void AfterInitialize()
		{
			// Dispose removes this same handler, so each AfterInitialize should be paired with one
			// Dispose.
			EventLeaderboardDeltaDispatcher.Instance.DispatchCallback += OnDeltaPointsReceived;
		}

		public override void Dispose()
		{
			base.Dispose();
			_cache.Dispose();
			EventLeaderboardDeltaDispatcher.Instance.DispatchCallback -= OnDeltaPointsReceived;
		}

		/// <summary>
		/// Each key is an event instance id and each value a list of point increments. Unknown ids
		/// trigger a single list refresh with configs once the loop ends.
		/// </summary>
		private void OnDeltaPointsReceived(Dictionary<string, List<int>> deltas)
		{
			var shouldRefreshEventList = false;

			foreach (var deltasByEvent in deltas)
			{
				EventLeaderboardInfo info;
				if (!_cache.TryGetInfoByInstanceId(deltasByEvent.Key, out info))
				{
					shouldRefreshEventList = true;
					continue;
				}

				// Example: deltas [5, 10] add 15 to the player's cached score.
				info.Competitor.Score += deltasByEvent.Value.Sum();
				// A player not yet ranked has no valid position, so the info is marked outdated
				// and the tier lists get refetched later.
				if (!info.IsPlayerParticipating) info.SetOutdated();

				// Outdated competitor lists are not reordered because they will be replaced on the
				// next fetch.
				if (info.IsCompetitorsCacheOutdated) continue;

				List<BaseEventLeaderboardCompetitor> tierCompetitors;
				// Competitor.Tier is one-based while cache tier indices are zero-based, so tier 2
				// maps to index 1.
				if (!_cache.TryGetCompetitors(info.InstanceId, info.Competitor.Tier - 1, out tierCompetitors)) continue;

				var playerIndex = tierCompetitors.FindIndex(competitor => competitor.Position == info.Competitor.Position);
				// The player is not in the cached tier list, so the whole tier is dropped; the
				// next GetLeaderboardTierCompetitors call then fetches it again.
				if (playerIndex == -1)
				{
					_cache.RemoveCompetitorsInTier(info.InstanceId, info.Competitor.Tier - 1);
					continue;
				}


				// Keeps a reference to the player's own list entry before the index starts moving
				// upward.
				var competitorCopy = tierCompetitors[playerIndex];
				playerIndex--;
				// Moves the player up past each entry it now outscores. Example: the player is at
				// position 5 with a new score of 120 and the entry above is at position 4 with
				// 100; the player takes position 4 and that entry becomes position 5.
				while (playerIndex > -1 && info.Competitor.Score > tierCompetitors[playerIndex].Score)
				{
					info.Competitor.Position = tierCompetitors[playerIndex].Position;
					tierCompetitors[playerIndex].Position++;
					playerIndex--;
				}

				// Writes the updated player data into its list entry, then re-sorts using the
				// competitor type's own ordering so the list order matches the new positions.
				competitorCopy.Copy(info.Competitor);
				tierCompetitors.Sort();
			}

			if (shouldRefreshEventList) RequestLeaderboards(true);
		}

		public override void RequestLeaderboards(bool retrieveConfig)
		{
			if (!_retrievingLeaderboardConfigs) InternalRequestLeaderboards(retrieveConfig);
		}

		private void InternalRequestLeaderboards(bool retrieveConfig)
		{
			_retrievingLeaderboardConfigs = true;
			var request = new TGetLeaderboardsRequest {RetrieveConfigs = retrieveConfig};
			var serviceFactory = new GetLeaderboards(
				request,
				OnGetLeaderboardsSuccess,
				OnGetLeaderboardsError,
				response => { _inventory.CacheUpdate(response); });
			PepePlatformFacade.Instance().MakeRequest(serviceFactory);
		}

		private void OnGetLeaderboardsSuccess(TGetLeaderboardsResponse obj)
		{
			// No configs in the response. Any event id the cache has not seen means configs are
			// missing, so a full request is issued; it sets the in-flight flag again, which is why
			// the early return skips the reset below.
			if (obj.LeaderboardEventConfigs == null)
			{
				var knownIds = new HashSet<string>();
				foreach (var eventInfo in obj.LeaderboardEvents)
				{
					knownIds.Add(eventInfo.InstanceId);
					if (!_cache.KnownInstanceIds.Contains(eventInfo.InstanceId))
					{
						InternalRequestLeaderboards(true);
						return;
					}
				}

				var changed = false;
				// Copies the keys so events can be removed from the cache while the loop runs.
				var keyList = _cache.EventLeaderboards.Keys.ToList();
				foreach (var key in keyList)
				{
					if (!knownIds.Contains(key))
					{
						changed = true;
						_cache.RemoveEventByInstanceId(key);
					}
				}

				if (changed) OnEventListHasChanged?.Invoke();
			}
			else if (_cache.UpdateLeaderboards(obj))
			{
				OnEventListHasChanged?.Invoke();
			}

			// Reached only after the response is fully applied, which lets new requests go out
			// again.
			_retrievingLeaderboardConfigs = false;
		}

		private void OnGetLeaderboardsError(ErrorResponse error)
		{
			var err = ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.EventLeaderboard, error);
			NotifyCriticalError(err);

			_retrievingLeaderboardConfigs = false;
		}

		public override EventLeaderboardInfo GetLeaderboardInfoFromCache(string instanceId)
		{
			EventLeaderboardInfo info;
			// Cache lookup only, with no network call; the caller gets whatever the cache leaves
			// in the out value for an unknown id.
			_cache.TryGetInfoByInstanceId(instanceId, out info);
			return info;
		}

		public override void GetTopThreeCompetitors(string instanceId,
			Action<List<BaseEventLeaderboardCompetitor>> callback)
		{
			// Always the first three entries of league 0. The result is not cached, but on success
			// the player's competitor is refreshed and the event is marked outdated.
			var request = new TGetLeaderboardViewRequest
			{
				LeaderboardInstanceId = instanceId,
				Size = 3,
				StartPoint = 0,
				League = 0
			};
			var serviceFactory = new GetLeaderboardView(request,
				response => { OnGetTopThreeCompetitorsInTierSuccess(response, instanceId, callback); },
				response => { OnGetTopThreeCompetitorsInTierError(response, callback); },
				response => { _inventory.CacheUpdate(response); });
			PepePlatformFacade.Instance().MakeRequest(serviceFactory);
		}

		private void OnGetTopThreeCompetitorsInTierError(ErrorResponse error,
			Action<List<BaseEventLeaderboardCompetitor>> callback)
		{
			callback?.Invoke(_cache.EmptyCompetitorsList);

			var err = ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.EventLeaderboard, error);
			NotifyCriticalError(err);
		}

		public override void GetLeaderboardTierCompetitors(string instanceId, int tierIndex, bool isGettingPlayerTier,
			Action<List<BaseEventLeaderboardCompetitor>, int> callback)
		{
			// For an unknown event this only logs; the callback is never invoked.
			var eventInfo = _cache.GetInfoByInstanceId(instanceId);
			if (eventInfo == null)
			{
				Debug.LogErrorFormat(DebugLogHelper.FormatWithMethodCalls("The event does not exists anymore: '{0}'"),
					instanceId);
				return;
			}

			// tierIndex is zero-based into the default league's tiers.
			var tierInfo = eventInfo.Config.DefaultLeague.Tiers[tierIndex];

			{
				List<BaseEventLeaderboardCompetitor> competitors;
				// A cached tier list is returned at once, without a request.
				if (_cache.TryGetCompetitors(instanceId, tierIndex, out competitors))
				{
					callback(competitors, tierIndex);
					return;
				}
			}

			// First step: fetch only the tier's top entries. Example: tier index 1 with bounds
			// 10..50 requests min(2, 40) = 2 entries starting at 10.
			var request = new TGetLeaderboardViewRequest
			{
				LeaderboardInstanceId = instanceId,
				Size = Mathf.Min(GetExpectedTopCompetitorsCountForTierIndex(tierIndex),
					tierInfo.UpperBound - tierInfo.LowerBound),
				StartPoint = tierInfo.LowerBound,
				League = 0
			};
			var serviceFactory = new GetLeaderboardView(request,
				response =>
					{ OnGetLeaderboardTierTopCompetitorsSuccess(response, eventInfo, tierInfo, isGettingPlayerTier, callback); },
				response => { OnGetLeaderboardViewError(response, tierInfo.TierIndex, callback); },
				response => { _inventory.CacheUpdate(response); });
			PepePlatformFacade.Instance().MakeRequest(serviceFactory);
		}

		private void OnGetLeaderboardTierTopCompetitorsSuccess(TGetLeaderboardViewResponse view,
			EventLeaderboardInfo eventInfo,
			EventLeaderboardTier tierInfo, bool isGettingPlayerTier,
			Action<List<BaseEventLeaderboardCompetitor>, int> callback)
		{
			if (view.CompetitorInformation == null)
			{
				Debug.LogError(DebugLogHelper.FormatWithMethodCalls(
					"Backend problem: TGetLeaderboardViewResponse.CompetitorInformation is null!",
					Color.red));
			}

			var updatedPlayerCompetitor = EventLeaderboardUtils.ConvertToCompetitorInfo(view.CompetitorInformation);

			// The backend places the player in another tier, so the player data is updated, the
			// event is marked outdated, and the lookup restarts at the player's actual tier (Tier
			// - 1).
			if (isGettingPlayerTier && (updatedPlayerCompetitor.Tier != tierInfo.TierPriority))
			{
				eventInfo.Competitor.Copy(updatedPlayerCompetitor);
				eventInfo.SetOutdated();
				GetLeaderboardTierCompetitors(eventInfo.InstanceId, updatedPlayerCompetitor.Tier - 1, true, callback);
				return;
			}

			var competitors = new List<BaseEventLeaderboardCompetitor>(view.LeaderboardView.Count);
			foreach (var competitorResponse in view.LeaderboardView)
			{
				competitors.Add(EventLeaderboardUtils.ConvertToCompetitorInfo(competitorResponse));
			}

			competitors.Sort();

			var expectedTopCount = GetExpectedTopCompetitorsCountForTierIndex(tierInfo.TierIndex);

			// Nothing is left to fetch after the top entries when the view is empty, larger than
			// the tier span, or shorter than the expected top count, so this result is cached and
			// returned.
			if ((view.LeaderboardView.Count == 0) ||
			    (tierInfo.UpperBound - tierInfo.LowerBound < view.LeaderboardView.Count) ||
			    (view.LeaderboardView.Count < expectedTopCount))
			{
				_cache.UpdateCompetitors(eventInfo.InstanceId, tierInfo.TierIndex, updatedPlayerCompetitor, competitors);
				callback?.Invoke(competitors, tierInfo.TierIndex);
				return;
			}

			// The second window starts right after the top entries and may extend to UpperBound +
			// 1.
			var viewSize = _cache.GetInfoByInstanceId(eventInfo.InstanceId).Config.ViewSize;
			var minStartPoint = tierInfo.LowerBound + expectedTopCount;
			var maxEndPoint = tierInfo.UpperBound + 1;

			// Desired window
			var startPoint = minStartPoint;
			var endPoint = maxEndPoint;

			// The player is ranked in this tier with a positive score, so the window should show
			// the player.
			if (tierInfo.TierPriority == updatedPlayerCompetitor.Tier && updatedPlayerCompetitor.Score > 0)
			{
				var found = competitors.Any(competitor => competitor.Position == updatedPlayerCompetitor.Position);

				if (found)
				{
					// The player is already among the top entries, so the window simply continues
					// below them.
					endPoint = Mathf.Min(startPoint + (viewSize - 1), maxEndPoint);
				}
				else
				{
					// Centres a window of viewSize on the player. Example: viewSize 10 at position
					// 40 gives above = 35 and below = 44. Whatever one side loses to the tier
					// bounds is added to the other side; with maxEndPoint 42, the excess of 2
					// moves the start to 33.
					var playerBelow = updatedPlayerCompetitor.Position +
					                  Mathf.CeilToInt((viewSize * 0.5f) - 1);
					var playerAbove = updatedPlayerCompetitor.Position -
					                  Mathf.FloorToInt(viewSize * 0.5f);

					startPoint = Mathf.Max(playerAbove, minStartPoint);
					endPoint = Mathf.Min(playerBelow, maxEndPoint);

					if (playerBelow > maxEndPoint)
					{
						var diff = playerBelow - maxEndPoint;
						startPoint = Mathf.Max(minStartPoint, startPoint - diff);
					}
					else if (playerAbove < minStartPoint)
					{
						var diff = minStartPoint - playerAbove;
						endPoint = Mathf.Min(maxEndPoint, endPoint + diff);
					}
				}
			}
			else if (tierInfo.TierPriority > updatedPlayerCompetitor.Tier)
			{
				endPoint = Mathf.Min(startPoint + (viewSize - 1), maxEndPoint);
			}
			else
			{
				startPoint = Mathf.Max(endPoint - (viewSize - 1), minStartPoint);
			}

			// Size is the window length, capped at viewSize.
			var request = new TGetLeaderboardViewRequest
			{
				LeaderboardInstanceId = eventInfo.InstanceId,
				Size = Mathf.Min(endPoint - startPoint, viewSize),
				StartPoint = startPoint,
				League = 0
			};
			var serviceFactory = new GetLeaderboardView(request,
				response =>
				{
					OnGetLeaderboardTierFourthOrOnCompetitorsSuccess(response, eventInfo.InstanceId, tierInfo,
						competitors, callback);
				},
				response => { OnGetLeaderboardViewError(response, tierInfo.TierIndex, callback); },
				response => { _inventory.CacheUpdate(response); });
			PepePlatformFacade.Instance().MakeRequest(serviceFactory);
		}

		/// <summary>
		/// Appends the second window to the same list that holds the first step's top entries, then
		/// sorts and caches the merged result together with the player data from this response.
		/// </summary>
		private void OnGetLeaderboardTierFourthOrOnCompetitorsSuccess(TGetLeaderboardViewResponse view, string instanceId,
			EventLeaderboardTier tierInfo,
			List<BaseEventLeaderboardCompetitor> competitors, Action<List<BaseEventLeaderboardCompetitor>, int> callback)
		{
			if (view.CompetitorInformation == null)
			{
				Debug.LogError(DebugLogHelper.FormatWithMethodCalls(
					"Backend problem: TGetLeaderboardViewResponse.CompetitorInformation is null!",
					Color.red));
			}

			foreach (var competitorResponse in view.LeaderboardView)
				competitors.Add(EventLeaderboardUtils.ConvertToCompetitorInfo(competitorResponse));

			competitors.Sort();

			var updatedPlayerCompetitor = EventLeaderboardUtils.ConvertToCompetitorInfo(view.CompetitorInformation);
			_cache.UpdateCompetitors(instanceId, tierInfo.TierIndex, updatedPlayerCompetitor, competitors);

			callback?.Invoke(competitors, tierInfo.TierIndex);
		}

		/// <summary>
		/// The first tier shows three top entries; every other tier shows two.
		/// </summary>
		private int GetExpectedTopCompetitorsCountForTierIndex(int tierIndex)
		{
			if (tierIndex == 0) return 3;
			return 2;
		}

		private void OnGetTopThreeCompetitorsInTierSuccess(TGetLeaderboardViewResponse response, string instanceId,
			Action<List<BaseEventLeaderboardCompetitor>> callback)
		{
			var competitors = new List<BaseEventLeaderboardCompetitor>();
			foreach (var competitorResponse in response.LeaderboardView)
			{
				competitors.Add(EventLeaderboardUtils.ConvertToCompetitorInfo(competitorResponse));
			}

			// The player's data from this response replaces the cached one, and the event is
			// marked outdated so its tier lists are refetched.
			var eventInfo = _cache.GetInfoByInstanceId(instanceId);
			eventInfo.SetOutdated();
			eventInfo.Competitor.Copy(EventLeaderboardUtils.ConvertToCompetitorInfo(response.CompetitorInformation));

			callback?.Invoke(competitors);
		}

		private void OnGetLeaderboardViewError(ErrorResponse error, int tierIndex,
			Action<List<BaseEventLeaderboardCompetitor>, int> callback)
		{
			// Callers receive the cache's shared empty list together with the tier index they
			// asked for, then the error is reported.
			callback?.Invoke(_cache.EmptyCompetitorsList, tierIndex);

			var err = ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.EventLeaderboard, error);
			NotifyCriticalError(err);
		}

		public override void ClaimLeaderboardReward(string instanceId, Action<List<GIItemDropEntity>, long> callback)
		{
			var request = new TClaimLeaderboardRewardRequest {LeaderboardInstanceId = instanceId};
			var serviceFactory = new ClaimLeaderboardReward(request,
				response => { OnClaimLeaderboardRewardSuccess(response, callback); },
				response => { OnClaimLeaderboardRewardError(response, callback); },
				response => { _inventory.CacheUpdate(response); }
			);
			PepePlatformFacade.Instance().MakeRequest(serviceFactory);
		}

		private void OnClaimLeaderboardRewardSuccess(TClaimLeaderboardRewardResponse obj,
			Action<List<GIItemDropEntity>, long> callback)
		{
			var rewards = new List<GIItemDropEntity>();
			foreach (var itemDrop in obj.ItemDropList)
			{
				rewards.Add(new GIItemDropEntity(itemDrop));
			}

			// Unlike the error path, this success path invokes the callback without a null check.
			callback(rewards, obj.EventClaimedEndTimestamp);
		}

		private void OnClaimLeaderboardRewardError(ErrorResponse error, Action<List<GIItemDropEntity>, long> callback)
		{
			// On failure the callback gets null rewards and a timestamp of 0.
			callback?.Invoke(null, 0);

			var err = ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.EventLeaderboard, error);
			NotifyCriticalError(err);
		}
	}

	/// <summary>
	/// Turns backend competitor records into the client's competitor types.
	/// </summary>
	public static class EventLeaderboardUtils
	{
		public static BaseEventLeaderboardCompetitor
			ConvertToCompetitorInfo(TLeaderboardEventCompetitorInformation competitorInformation)
		{
			// Alliance data takes precedence; otherwise the record is treated as a player.
			if (competitorInformation.AllianceInformation != null)
				return new EventLeaderboardCompetitorAlliance(competitorInformation.AllianceInformation);

			return new EventLeaderboardCompetitorPlayer(competitorInformation.PlayerInformation);
		}

		/// <summary>
		/// Checks player data first, the reverse of the order used by ConvertToCompetitorInfo.
		/// </summary>
		public static int GetTier(TLeaderboardEventCompetitorInformation competitorInformation)
		{
			if (competitorInformation.PlayerInformation != null)
			{
				return competitorInformation.PlayerInformation.Tier;
			}

			return competitorInformation.AllianceInformation.Tier;
		}
	}
}
