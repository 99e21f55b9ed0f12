using Branevia.Pepe.Business.Gameplay.Quest;
using Branevia.Pepe.Business.UI.Leaderboards;
using Branevia.Pepe.Common.MVVM;
using Frictionless;
using UI.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Branevia.Pepe.Common.Audio;
using Branevia.Pepe.Common.MVVM.Bindings.Common;
using Branevia.Pepe.Common.MVVM.Bindings.PooledScroll;
using Branevia.Pepe.Common.Pool;
using Branevia.Pepe.Common.Tweens;
using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;

namespace Branevia.Pepe.Assets.Business.UI.Leaderboards.Bindings
{
	/// <summary>
	/// Pooled scrolling list of leaderboard competitors kept centered on an index; all behaviour
	/// comes from the generic base.
	/// </summary>
	public class LeaderboardScrollableBinding : IndexCenteredPooledScrollableBinding<LeaderboardItemViewModel, LeaderboardCompetitorInfo>
	{
	}
}
