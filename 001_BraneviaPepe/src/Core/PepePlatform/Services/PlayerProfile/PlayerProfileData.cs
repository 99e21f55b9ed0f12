/*
 * Builds the display data for a profile screen, either from a server profile response or from a
 * matchmaking bot entry. Position, trophy and quest values are stored as ready-made strings, with
 * "-" for unknown ones. Character entries become RemoteTownRaidCharAttribs, whose Power values are
 * summed into CollectionPower and scanned for the strongest character. A bot's team power is the
 * power of its whole defenders list. IsBot relies on the bot constructor never setting Id.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.TownRaid;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.Util.Collections;
using Branevia.Pepe.Core.PepePlatform.Model;
using Branevia.Pepe.Core.PepePlatform.Services.Alliance.Enumeration;
using Pepe.Client.Services.Transport.PlayerProfileCharacter;
using Pepe.Client.Services.Transport.PlayerProfilePvp;
using Pepe.Client.Services.Transport.PlayerProfileQuests;
using Pepe.Client.Services.Transport.PlayerProfileResponse;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.PlayerProfile {
	public class PlayerProfileData {
		const string _botTitleLocKey = "player_profile_bot_title";
		const string _botAllianceNameLocKey = "player_profile_bot_alliance_name";
		const string _trophyCountUnknownLocKey = "player_profile_trophy_count_unknown";
		
		public PlayerProfileData(TPlayerProfileResponse obj, string title) {
			Level = obj.PlayerProfile.Level;
			Name = obj.PlayerProfile.Name;
			Title = title;
			Id = obj.PlayerProfile.Id;

			// With no alliance, the alliance strings stay null and AllianceRole keeps its default
			// value.
			if (obj.PlayerProfile.Alliance != null) {
				AllianceId = obj.PlayerProfile.Alliance.Id;
				AllianceName = obj.PlayerProfile.Alliance.Name;
				AllianceRole = obj.PlayerProfile.Alliance.Leader
					? ERoleInAlliance.Leader
					: ERoleInAlliance.Member;
				AllianceFlagSourceId = obj.PlayerProfile.Alliance.Source;
				AllianceFlagPaletteId = obj.PlayerProfile.Alliance.Palette;
			}

			if (obj.PlayerProfile.League != null) {
				LeagueId = obj.PlayerProfile.League.Id;
				Position = obj.PlayerProfile.League.Position.ToString();
				Trophies = obj.PlayerProfile.League.CurrentTrophies.ToString();
				HighestTrophies = obj.PlayerProfile.League.HighestTrophies.ToString();
			}
			
			SetupQuests(obj.PlayerProfile.Quests);

			// The PVP team is built only when characters exist, because its ids are resolved
			// against this characters list.
			if (!Branevia.Pepe.Common.Util.Collections.CollectionExtensions.IsNullOrEmpty(obj.PlayerProfile.Characters)) {
				SetupCollection(obj.PlayerProfile.Characters);

				if (obj.PlayerProfile.Pvp != null) {
					SetupPvpTeamInfo(obj);
				}
			}
		}

		public PlayerProfileData(MatchmakingEntry botData, string leagueId) {
			Level = botData.Level;
			Name = botData.Name;
			// The bot title is stored as the raw key, while the alliance name and trophy text
			// below go through Localize.
			Title = _botTitleLocKey;
			AllianceName = Frictionless.ServiceFactory.Instance.Resolve<LocalizationService>().Localize(_botAllianceNameLocKey);
			AllianceRole = ERoleInAlliance.Member;
			LeagueId = leagueId;

			Trophies = Frictionless.ServiceFactory.Instance.Resolve<LocalizationService>().Localize(_trophyCountUnknownLocKey);
			Position = "-";
			HighestTrophies = "-";

			// These totals start at 0 because SetupCollectionAttributes adds onto them instead of
			// resetting them.
			CollectionPower = 0;
			HighestCharacterPower = 0;

			LatestPvpTeam = botData.DefendersList;
			CollectionCount = botData.DefendersList.Count;
			SetupCollectionAttributes(botData.DefendersList);
			// Read after the accumulation, so the bot's team power is the sum over all of its
			// defenders.
			TotalPvpTeamPower = CollectionPower;

			CompletedQuests = "-";
			LatestQuest = "-";
		}

		public string Id { get; private set; }
		public int Level { get; protected set; }
		public string Name { get; protected set; }
		public string Title { get; protected set; }
		public string LeagueId { get; protected set; }
		public string Position { get; protected set; }
		public string Trophies { get; protected set; }
		public string HighestTrophies { get; protected set; }
		public string AllianceId { get; private set; }
		public string AllianceName { get; protected set; }
		public ERoleInAlliance AllianceRole { get; protected set; }
		public string AllianceFlagSourceId { get; private set; }
		public string AllianceFlagPaletteId { get; private set; }
		public string CompletedQuests { get; private set; }
		public string LatestQuest { get; private set; }
		

		public RemoteTownRaidCharAttribs HighestPowerCharacterIcon { get; private set; }
		public int CollectionPower { get; protected set; }
		public int HighestCharacterPower { get; protected set; }
		public int CollectionCount { get; protected set; }
		
		public int TotalPvpTeamPower { get; protected set; }

		public List<RemoteTownRaidCharAttribs> LatestPvpTeam { get; protected set; }
		
		public bool IsBot {
			get {
				// Only the server-response constructor assigns Id, so a bot profile reports true
				// here.
				return string.IsNullOrEmpty(Id);
			}
		}

		void SetupQuests(TPlayerProfileQuests quests) {
			// The completed count is shown only when a latest title exists. Otherwise both values
			// become "-".
			if (quests != null && quests.LatestCompletedTitle != null) {
				CompletedQuests = quests.CompletedCount.ToString();
				LatestQuest = quests.LatestCompletedTitle;
			} else {
				CompletedQuests = "-";
				LatestQuest = "-";
			}
		}

		void SetupCollection(List<TPlayerProfileCharacter> characters) {
			CollectionCount = characters.Count;

			var charAttribs = new List<RemoteTownRaidCharAttribs>(CollectionCount);
			for (int i = 0; i < CollectionCount; i++) {
				TPlayerProfileCharacter charObj = characters[i];
				var newItem = new RemoteTownRaidCharAttribs(charObj.Id,
					charObj.Level, charObj.Quality, charObj.Evolution);
				charAttribs.Add(newItem);
			}

			// Adds to CollectionPower and HighestCharacterPower, which the PVP setup does not
			// touch.
			SetupCollectionAttributes(charAttribs);
		}

		void SetupPvpTeamInfo(TPlayerProfileResponse obj) {
			LatestPvpTeam = new List<RemoteTownRaidCharAttribs>(4);
			TotalPvpTeamPower = 0;
			
			TPlayerProfilePvp pvp = obj.PlayerProfile.Pvp;
			// At most 4 last-battle ids are examined. With 6 ids only the first 4 are looked up.
			int charId = Mathf.Min(pvp.LastBattleCharacterIds.Count, 4);
			for (int i = 0; i < charId; i++) {
				string itemId = pvp.LastBattleCharacterIds[i];
				TPlayerProfileCharacter fullItem = obj.PlayerProfile.Characters.FirstOrDefault(item => item.Id == itemId);

				// Ids missing from the character list are skipped, so the team can hold fewer than
				// 4 and its power counts only the characters found.
				if (fullItem != null) {
					var newItem = new RemoteTownRaidCharAttribs(fullItem.Id,
						fullItem.Level, fullItem.Quality, fullItem.Evolution);
					
					TotalPvpTeamPower += newItem.Power;
					LatestPvpTeam.Add(newItem);
				}
			}
		}

		void SetupCollectionAttributes(List<RemoteTownRaidCharAttribs> collection) {
			for (int i = 0; i < collection.Count; i++) {
				RemoteTownRaidCharAttribs item = collection[i];

				int itemPower = item.Power;
				CollectionPower += itemPower;
				// The strict comparison keeps the first of several equally strong characters. If
				// no character has power above 0, HighestPowerCharacterIcon stays null.
				if (itemPower > HighestCharacterPower) {
					HighestCharacterPower = itemPower;
					HighestPowerCharacterIcon = item;
				}
			}
		}
	}
}
