/*
 * Shows a profile for the local player, another player or a matchmaking bot, chosen by the object
 * passed to SetData. OnShow starts in the loading state and requests profile data. The data
 * callback fills the basic, league, quest, alliance, collection and PvP bindings and switches to
 * content, while a failed request switches to the error state. OnHide clears the source, so
 * SetData must come before each show that should load; a show with no source only refreshes the
 * title badge. The edit flags set before the request also decide the fallback title and the badge.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.TownRaid;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Business.Manager.NotificationBadge.PlayerProfile;
using Branevia.Pepe.Business.UI.Leaderboards;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.Leaderboards;
using Branevia.Pepe.Core.PepePlatform.Facade.PlayerProfile;
using Branevia.Pepe.Core.PepePlatform.Model;
using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;
using Branevia.Pepe.Core.PepePlatform.Services.PlayerProfile;
using System;
using Frictionless;
using UnityEngine;
using Branevia.UI.Base;
using System.Collections.Generic;

namespace Branevia.Pepe.Business.UI.PlayerProfile
{
	public class PlayerProfileViewModel : global::Branevia.Pepe.Business.UI.PlayerProfile.BaseProfileViewModel
	{
		public PropertyBinding<int> ActivatorElements = new PropertyBinding<int>(default(int));

		/// <summary>
		/// Values written to ActivatorElements to pick which panel is visible.
		/// </summary>
		private const int _loading = 0, _content = 1, _errorMessage = 2;

		public PropertyBinding<int> Level = new PropertyBinding<int>(default(int));
		public PropertyBinding<string> Name = new PropertyBinding<string>(default(string));
		public PropertyBinding<string> Title = new PropertyBinding<string>(default(string));
		public PropertyBinding<IEnumerable<string>> TitleNotification = new PropertyBinding<IEnumerable<string>>(default(IEnumerable<string>));
		public PropertyBinding<bool> CanEditTitle = new PropertyBinding<bool>(default(bool));
		public PropertyBinding<bool> CanEditName = new PropertyBinding<bool>(default(bool));
		public PropertyBinding<bool> HasLeague = new PropertyBinding<bool>(default(bool));
		public PropertyBinding<LeaderboardPaletteSO> LeaderboardPalette = new PropertyBinding<LeaderboardPaletteSO>(null);
		public PropertyBinding<string> LeagueTitle = new PropertyBinding<string>(default(string));
		public PropertyBinding<string> LeagueNumber = new PropertyBinding<string>(default(string));
		public PropertyBinding<string> Trophies = new PropertyBinding<string>(default(string));
		public PropertyBinding<string> Position = new PropertyBinding<string>(default(string));
		public PropertyBinding<string> HighestTrophies = new PropertyBinding<string>(default(string));
		public PropertyBinding<string> CompletedQuests = new PropertyBinding<string>(default(string));
		public PropertyBinding<string> LatestQuest = new PropertyBinding<string>(default(string));

		public PropertyBinding<bool> IsAllianceLoaded = new PropertyBinding<bool>(default(bool));
		public PropertyBinding<AllianceFlagSourceAndPaletteAssetIds> AllianceIcon = new PropertyBinding<AllianceFlagSourceAndPaletteAssetIds>(default(AllianceFlagSourceAndPaletteAssetIds));
		public PropertyBinding<string> AllianceName = new PropertyBinding<string>(default(string));
		public PropertyBinding<string> AllianceRole = new PropertyBinding<string>(default(string));
		public PropertyBinding<bool> ShowDefaultFlag = new PropertyBinding<bool>(default(bool));

		public PropertyBinding<bool> HasCollection = new PropertyBinding<bool>(default(bool));
		public PropertyBinding<IEnumerable<RemoteTownRaidCharAttribs>> HighestPowerCharacterIcon = new PropertyBinding<IEnumerable<RemoteTownRaidCharAttribs>>(default(IEnumerable<RemoteTownRaidCharAttribs>));
		public PropertyBinding<int> CollectionPower = new PropertyBinding<int>(default(int));
		public PropertyBinding<int> TotalToonsUnlocked = new PropertyBinding<int>(default(int));
		public PropertyBinding<int> HighestCharacterPower = new PropertyBinding<int>(default(int));
		
		public PropertyBinding<bool> HasLastPvpTeam = new PropertyBinding<bool>(default(bool));
		public PropertyBinding<List<RemoteTownRaidCharAttribs>> LatestPvpTeam = new PropertyBinding<List<RemoteTownRaidCharAttribs>>(default(List<RemoteTownRaidCharAttribs>));
		public PropertyBinding<int> TotalPvpTeamPower = new PropertyBinding<int>(default(int));

		/// <summary>
		/// Set by SetData and cleared by OnHide. It holds a MatchmakingEntry for a bot, a Tuple of
		/// player id and hide action, or a plain player id string.
		/// </summary>
		private object _sourceData;
		private PlayerProfileFacade _playerProfileFacade;
		private LeaderboardFacade _leaderboardFacade;
		private LeaderboardLeaguePalleteLoader _leaderboardPalleteLoader;
		private LocalizationService _localizationService;
		private bool _initialized = false;

		[SerializeField] private string _fallbackTitle = "player_profile_player_fallback";
		[SerializeField] private string _notInAllianceFallback = "player_profile_alliance_fallback";
		[SerializeField] private string _leagueBannerNameFormatLocKey = "leaderboard_banner_{0}";
		[SerializeField] private string _leagueBannerNumberFormatLocKey = "leaderboard_banner_number_{0}";

		public override void OnShow()
		{
			base.OnShow();

			// The rename and titles screens return here with null when nothing changed; the shown
			// data stays and only the title badge is refreshed.
			if (_sourceData == null)
			{
				UpdateNotification();
				return;
			}

			if (!_initialized)
			{
				_initialized = true;
				_playerProfileFacade = ServiceFactory.Instance.Resolve<PlayerProfileFacade>();
				_leaderboardFacade = ServiceFactory.Instance.Resolve<LeaderboardFacade>();
				_localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
				_leaderboardPalleteLoader = new LeaderboardLeaguePalleteLoader();
			}

			// League and alliance flags are reset so stale sections stay hidden until the new
			// data, or the league assets, arrive.
			ActivatorElements.Value = _loading;
			HasLeague.Value = false;
			IsAllianceLoaded.Value = false;

			SetupData();
		}

		public override void OnHide()
		{
			_sourceData = null;
			base.OnHide();
		}

		public override void SetData(object data)
		{
			_sourceData = data;
		}

		/// <summary>
		/// Clears the facade's cached profile data and releases any loaded league assets when the
		/// object is destroyed.
		/// </summary>
		private void OnDestroy()
		{
			if (_playerProfileFacade != null)
			{
				_playerProfileFacade.ClearCache();
			}
			if (_leaderboardPalleteLoader != null)
			{
				_leaderboardPalleteLoader.Dispose();
			}
		}

		void SetupData()
		{
			// A MatchmakingEntry is checked first; any other source is treated as a player id and
			// compared against the own id.
			var botData = _sourceData as MatchmakingEntry;
			if (botData != null)
			{
				SetupBotPlayer(botData);
			}
			else
			{
				var playerId = GetPlayerIdFromContext();

				if (_playerProfileFacade.IsOwnPlayerId(playerId))
				{
					SetupPlayer();
				}
				else
				{
					SetupOtherPlayer(playerId);
				}
			}
		}

		private string GetPlayerIdFromContext()
		{
			string playerId;

			// A tuple also installs its action as OnHideEvent; a source that is neither a tuple
			// nor a string yields a null id.
			Tuple<string, Action> contextType = _sourceData as Tuple<string, Action>;
			if (contextType != null)
			{
				playerId = contextType.Item1;
				OnHideEvent = contextType.Item2;
			}
			else
			{
				playerId = _sourceData as string;
			}

			return playerId;
		}

		void SetupPlayer()
		{
			// Only the own profile can be renamed, and titles are editable only when the facade
			// reports the player has any.
			CanEditName.Value = true;
			CanEditTitle.Value = _playerProfileFacade.HaveTitles();
			_playerProfileFacade.GetPlayerProfileData(OnProfileDataReceived, OnProfileRequestError);
		}

		void SetupOtherPlayer(string playerId)
		{
			CanEditName.Value = false;
			CanEditTitle.Value = false;
			_playerProfileFacade.GetOtherPlayerProfileData(playerId, OnProfileDataReceived, OnProfileRequestError);
		}

		private void SetupBotPlayer(MatchmakingEntry botData)
		{
			CanEditName.Value = false;
			CanEditTitle.Value = false;
			// Bot profiles are built from the matchmaking entry and get no error callback, so the
			// error panel is never shown for them.
			_playerProfileFacade.GetBotProfile(botData, OnProfileDataReceived);
		}

		private void OnProfileDataReceived(PlayerProfileData profileData)
		{
			// A response that arrives after the object was deactivated is dropped, leaving the
			// bindings untouched.
			if (!gameObject.activeSelf)
			{
				return;
			}

			SetupBasicInfo(profileData);
			SetupLeagueInfo(profileData);
			SetupQuestsInfo(profileData);
			SetupAllianceInfo(profileData);
			// Collection must run before PvP, which reads HasCollection.
			SetupCollectionInfo(profileData);
			SetupPvpInfo(profileData);

			ActivatorElements.Value = _content;
			UpdateNotification();
		}

		private void OnProfileRequestError()
		{
			ActivatorElements.Value = _errorMessage;
		}

		private void SetupBasicInfo(PlayerProfileData profileData)
		{
			Level.Value = profileData.Level;
			Name.Value = profileData.Name;

			Title.Value = string.Empty;
			// A missing title shows the fallback key only on editable profiles; other profiles
			// show an empty title.
			if (!string.IsNullOrEmpty(profileData.Title)) 
			{
				Title.Value = profileData.Title;
			} 
			else if (CanEditTitle.Value) 
			{
				Title.Value = _fallbackTitle;
			}
		}

		private void SetupLeagueInfo(PlayerProfileData profileData)
		{
			bool hasLeaderboard = ServiceFactory.Instance.Resolve<InventoryFacade>().IsPlayerFeatureAvailable(PlayerFeatureType.Leaderboards);
			// Without the leaderboard feature the league fields keep their earlier values, and
			// HasLeague stays false from OnShow.
			if (!hasLeaderboard)
			{
				return;
			}

			Trophies.Value = profileData.Trophies;
			Position.Value = profileData.Position;
			HighestTrophies.Value = profileData.HighestTrophies;

			if(!string.IsNullOrEmpty(profileData.LeagueId))
			{
				// Releases assets from an earlier league load before starting a new one.
				_leaderboardPalleteLoader.Dispose();

				LeaderboardLeagueInfo leagueInfo = _leaderboardFacade.GetLeague(profileData.LeagueId);

				// The callback's own league id is ignored; the captured leagueInfo supplies the
				// localization key.
				LeaderboardFacade.LoadLeaderboardLeagueAssets(_leaderboardPalleteLoader, leagueInfo,
					(LeaderboardLeagueAssets asset, string leagueId) =>
						OnLeagueAssetLoaded(asset, leagueInfo.LeagueNameLocalizationKey)
				);
			}
		}

		private void OnLeagueAssetLoaded(LeaderboardLeagueAssets assets, string leagueNameLocKey)
		{
			// Example: league key k gives the keys leaderboard_banner_k and
			// leaderboard_banner_number_k, each then localized.
			LeagueTitle.Value = _localizationService.Localize(string.Format(_leagueBannerNameFormatLocKey, leagueNameLocKey));
			LeagueNumber.Value = _localizationService.Localize(string.Format(_leagueBannerNumberFormatLocKey, leagueNameLocKey));
			LeaderboardPalette.Value = assets.Pallete;
			// HasLeague becomes true only here, once the palette asset has loaded.
			HasLeague.Value = true;
		}

		private void SetupQuestsInfo(PlayerProfileData profileData)
		{
			CompletedQuests.Value = profileData.CompletedQuests;
			LatestQuest.Value = profileData.LatestQuest;
		}

		private void SetupAllianceInfo(PlayerProfileData profileData)
		{
			// Bots always show the default flag, but still show their profile's alliance name and
			// role.
			if (profileData.IsBot)
			{
				ShowDefaultFlag.Value = true;
				SetupAllianceNameAndRole(profileData);

			}
			else
			{
				SetupPlayerAllianceInfo(profileData);
			}
			
			IsAllianceLoaded.Value = true;
		}
		
		private void SetupPlayerAllianceInfo(PlayerProfileData profileData)
		{
			// An empty or null AllianceId means no alliance: default flag, localized fallback name
			// and a dash for the role.
			bool hasAlliance = !string.IsNullOrEmpty(profileData.AllianceId);
			ShowDefaultFlag.Value = !hasAlliance;

			if (hasAlliance)
			{
				SetupAllianceNameAndRole(profileData);
				AllianceIcon.Value = new AllianceFlagSourceAndPaletteAssetIds(profileData.AllianceFlagSourceId, profileData.AllianceFlagPaletteId);
			}
			else
			{
				AllianceName.Value = _localizationService.Localize(_notInAllianceFallback);
				AllianceRole.Value = "-";
			}
		}

		private void SetupAllianceNameAndRole(PlayerProfileData profileData)
		{
			AllianceName.Value = profileData.AllianceName;
			AllianceRole.Value = _localizationService.GetLocalizedAllianceRole(profileData.AllianceRole);
		}

		private void SetupCollectionInfo(PlayerProfileData profileData)
		{
			// The collection section depends on the highest-power character. Its single entry is
			// wrapped in a one-item list because the icon binding takes a sequence.
			HasCollection.Value = profileData.HighestPowerCharacterIcon != null;
			if (HasCollection.Value)
			{
				HighestPowerCharacterIcon.Value = new List<RemoteTownRaidCharAttribs>(1){profileData.HighestPowerCharacterIcon};
				CollectionPower.Value = profileData.CollectionPower;
				HighestCharacterPower.Value = profileData.HighestCharacterPower;
				TotalToonsUnlocked.Value = profileData.CollectionCount;
			}
		}
		
		private void SetupPvpInfo(PlayerProfileData profileData)
		{
			// PvP team data is read only when a collection exists.
			if (HasCollection.Value)
			{
				HasLastPvpTeam.Value = profileData.LatestPvpTeam != null;	
				if (HasLastPvpTeam.Value)
				{
					LatestPvpTeam.Value = profileData.LatestPvpTeam;
					TotalPvpTeamPower.Value = profileData.TotalPvpTeamPower;
				}
			}
		}

		private void UpdateNotification()
		{
			if (CanEditTitle.Value)
			{
				// The title badge count is shown only when titles are editable; otherwise the
				// badge is cleared with null. The raised message lets other listeners refresh the
				// profile badge.
				int titleNotification = NotificationBadgeManager.Instance.GetNotificationValue<PlayerProfileTitleNotificationBadgeNode>(null, false);
				TitleNotification.Value = InGameNotificationUtils.Format(titleNotification, 3);
				MessageRouter.RaiseMessage(new UpdateProfileNotificationMessage());
			}
			else
			{
				TitleNotification.Value = null;
			}
		}

		public void OnChangeNamePressed()
		{
			// The buttons act only when the matching edit flag was set in SetupPlayer or
			// SetupOtherPlayer.
			if (CanEditName.Value)
			{
				UIManager.Instance.ChangeState("EDIT_PLAYER_NAME");
			}
		}

		public void OnEditTitlePressed()
		{
			if (CanEditTitle.Value)
			{
				UIManager.Instance.ChangeState("PLAYER_TITLES");
			}
		}
	}
}
