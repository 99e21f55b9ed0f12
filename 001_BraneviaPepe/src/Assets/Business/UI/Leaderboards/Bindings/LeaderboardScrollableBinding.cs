/*
 * Specializes the index-centered pooled scroll binding for leaderboard rows, pairing
 * LeaderboardItemViewModel items with LeaderboardCompetitorInfo data and adding no members of its
 * own.
 */
using Branevia.Pepe.Business.UI.Leaderboards;
using Branevia.Pepe.Common.MVVM;
using Frictionless;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Branevia.Pepe.Common.MVVM.Bindings.PooledScroll;
using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;

namespace Branevia.Pepe.Assets.Business.UI.Leaderboards.Bindings
{
	public class LeaderboardScrollableBinding : IndexCenteredPooledScrollableBinding<LeaderboardItemViewModel, LeaderboardCompetitorInfo>
	{
	}
}
