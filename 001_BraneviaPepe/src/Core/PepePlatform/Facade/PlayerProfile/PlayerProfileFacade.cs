/*
 * Gives the UI one entry point for player profiles: own-profile, title and name-change requests go
 * to the profile service taken from ClientServices, and other players' profiles are kept in a
 * cache keyed by profile id. Owned titles come from reading PlayerTitle items in the inventory and
 * looking each item id up in the service's titles map, which the constructor asks the service to
 * initialise. Bot profiles are built locally from matchmaking data and the player's league id,
 * with no service call.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Common.Util.Collections;
using Branevia.Pepe.Core.PepePlatform.Facade.Leaderboards;
using Branevia.Pepe.Core.PepePlatform.Model;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.PlayerProfile;
using Frictionless;

namespace Branevia.Pepe.Core.PepePlatform.Facade.PlayerProfile
{
    public class PlayerProfileFacade
    {
	    private readonly BasePlayerProfileService _playerProfileService;
        /// <summary>
        /// Other players' profiles fetched so far, keyed by PlayerProfileData.Id; emptied only by
        /// ClearCache.
        /// </summary>
        private readonly Dictionary<string, PlayerProfileData> _profilesCache;
        private readonly LeaderboardFacade _leaderboardFacade;
        private readonly InventoryFacade _inventoryFacade;
        private readonly string _ownPlayerId;
        /// <summary>
        /// Once true it stays true; while false, HaveTitles rebuilds the title list on every call.
        /// </summary>
        private bool _haveTitles;
        private List<GIPlayerTitle> _giTitles;

        public PlayerProfileFacade()
        {
            var serviceFactory = ServiceFactory.Instance;
            _playerProfileService = serviceFactory.Resolve<ClientServices>().Get<BasePlayerProfileService>();
            _leaderboardFacade = serviceFactory.Resolve<LeaderboardFacade>();
            _inventoryFacade = serviceFactory.Resolve<InventoryFacade>();
            _profilesCache = new Dictionary<string, PlayerProfileData>();
            // Read once here, so IsOwnPlayerId and ChangeTitle keep the owner captured at
            // construction.
            _ownPlayerId = AccountSystem.Instance.AccountInfo.Owner;
            _haveTitles = false;
            _giTitles = new List<GIPlayerTitle>();
            _playerProfileService.InitializeTitlesMap();
        }

        public void GetPlayerProfileData(Action<PlayerProfileData> successCallback, Action errorCallback)
        {
            _playerProfileService.GetPlayerProfileData(successCallback, errorCallback);
        }

        public void GetOtherPlayerProfileData(string playerId, Action<PlayerProfileData> successCallback, Action errorCallback)
        {
            // A cached profile is answered synchronously with no service call; otherwise the
            // response passes through OnGetOtherPlayerProfileDataResponse, which caches it.
            if (_profilesCache.TryGetValue(playerId, out var profileData))
            {
                successCallback(profileData);
            }
            else
            {
	            _playerProfileService.GetOtherPlayerProfileData(playerId, data => { OnGetOtherPlayerProfileDataResponse(data, successCallback);}, errorCallback);
            }
        }

        /// <summary>
        /// The same list instance is cleared and refilled each call, so a list returned earlier
        /// changes when this runs again. Items missing from the titles map are skipped, and Sort
        /// uses GIPlayerTitle's own ordering.
        /// </summary>
        public List<GIPlayerTitle> GetPlayerTitles()
        {
            var titleItems = _inventoryFacade.GetItemsByType(EPlayerItemType.PlayerTitle);
            _giTitles.Clear();
            if (!titleItems.IsNullOrEmpty())
            {
                for (var i = 0; i < titleItems.Count; i++)
                {
                    if (_playerProfileService.TitlesMap.TryGetValue(titleItems[i].ItemId, out var giTitle))
                    {
                        _giTitles.Add(giTitle);
                    }
                }

                _giTitles.Sort();
            }
            return _giTitles;
        }

        public void GetBotProfile(MatchmakingEntry botData, Action<PlayerProfileData> responseCallback)
        {
            responseCallback(new PlayerProfileData(botData, _leaderboardFacade.PlayerLeagueId));
        }

        public void ChangeTitle(string titleId, Action actionCallback, Action errorCallback)
        {
            _playerProfileService.ChangeTitle(_ownPlayerId, titleId, actionCallback, errorCallback);
        }

        public void ClearCache()
        {
            _profilesCache.Clear();
        }

        public bool IsOwnPlayerId(string id)
        {
            // A null or empty id counts as the own player, as does an exact match with the owner
            // id.
            return string.IsNullOrEmpty(id) || id == _ownPlayerId;
        }

        public bool HaveTitles()
        {
            if (!_haveTitles)
            {
                _haveTitles = !GetPlayerTitles().IsNullOrEmpty();
            }

            return _haveTitles;
        }

        public string GetTitleById(string titleId)
        {
            var title = string.Empty;
            // Null or empty ids and ids missing from the titles map give an empty string.
            if (!string.IsNullOrEmpty(titleId) && _playerProfileService.TitlesMap.TryGetValue(titleId, out var giPlayerTitle))
            {
                title = giPlayerTitle.Title;
            }

            return title;
        }

        /// <summary>
        /// The caller's callback runs first, then the profile is stored under data.Id, replacing
        /// any older entry for that id.
        /// </summary>
        private void OnGetOtherPlayerProfileDataResponse(PlayerProfileData data, Action<PlayerProfileData> successCallback)
        {
            successCallback(data);
            _profilesCache.AddOrUpdate(data.Id, data);
        }

        public void GetNameEditConfig(BasePlayerProfileService.PlayerNameConfigDelegate updatePopupInfo, Action errorCallback)
        {
            _playerProfileService.GetPlayerNameConfig(updatePopupInfo, errorCallback);
        }

        public void BuyChangePlayerName(string name, BasePlayerProfileService.BuyChangePlayerNameDelegate callback)
        {
            _playerProfileService.BuyChangePlayerName(name, callback);
        }
    }
}
