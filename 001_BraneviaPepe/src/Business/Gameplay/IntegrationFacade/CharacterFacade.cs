/*
 * Keeps one CharacterDataInfo per character game item. Each is built from GameItemFacade data on
 * first request and reused by every later lookup by id, piece id, name or region. Unlock messages
 * from MessageRouter update the cached entry's player item and raise OnCharacterUnlocked.
 * Walk-speed queries need a configuration asset that the constructor loads asynchronously; queries
 * made before it arrives are queued and answered once it loads. Evolution progress is built over
 * several frames by a coroutine that first loads the skills named by the character's evolution
 * unlocks, and a new request cancels the running one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branevia.DataStructures;
using Branevia.Messaging;
using Branevia.Pepe.Battle.DataImport;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.NewPrank.DataImport;
using Branevia.Pepe.Business.Gameplay.StoreLink;
using Branevia.Pepe.Business.UI.CharacterEvolution.Model;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.CharacterBuild.Data;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Util;
using UnityEngine;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade
{
    public class CharacterFacade
    {
        /// <summary>
        /// Cache keyed by character game-item id. Every lookup path adds to it, so each id maps to
        /// a single CharacterDataInfo instance. An entry counts as unlocked when its PlayerItem is
        /// non-null.
        /// </summary>
        private readonly Dictionary<string, CharacterDataInfo> _charInfoList = new Dictionary<string, CharacterDataInfo>();
        /// <summary>
        /// Walk-speed requests made while Configuration is still null. OnCharConfigLoaded replays
        /// them in order and then clears the list.
        /// </summary>
        private readonly List<WalkSpeedRequest> _requestedWalkSpeeds;
        /// <summary>
        /// The running evolution-progress coroutine, kept so that a newer GetEvolutionProgress call
        /// can stop it.
        /// </summary>
        private Coroutine _evolutionProgressCoroutine;
        private GameItemFacade _gameItemFacade;
        private ResourceSearchFacade _resourceSearchFacade;
        private InventoryFacade _inventoryFacade;
        private StoreLinkFacade _storeLinkFacade;
        private AssetFacade _assetFacade;
        private LocalizationService _localizationService;

        public CharacterFacade(GameItemFacade gameItemFacade, ResourceSearchFacade resourceSearchFacade, InventoryFacade inventoryFacade, StoreLinkFacade storeLinkFacade, AssetFacade assetFacade, LocalizationService localizationService)
        {
            _gameItemFacade = gameItemFacade;
            _resourceSearchFacade = resourceSearchFacade;
            _inventoryFacade = inventoryFacade;
            _storeLinkFacade = storeLinkFacade;
            _assetFacade = assetFacade;
            _localizationService = localizationService;

            _requestedWalkSpeeds = new List<WalkSpeedRequest>();

            // Unlock updates only reach characters already in the cache. The finalizer removes
            // this listener.
            MessageRouter.AddListener<NewCharacterUnlockedMessage>(OnNewCharacterUnlockedMessageReceived);
            // Loading is asynchronous, so Configuration stays null and IsInitialized stays false
            // until OnCharConfigLoaded runs.
            AssetBundleResources.LoadAsync<CharacterObjectConfiguration>("data/CharactersConfiguration", OnCharConfigLoaded);
        }

        public CharacterObjectConfiguration Configuration { get; private set; }

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Replays queued walk-speed requests before setting IsInitialized. If the loaded object is
        /// null, Configuration stays null and each replayed request is answered with the fallback
        /// speed 1.
        /// </summary>
        private void OnCharConfigLoaded(CharacterObjectConfiguration obj)
        {
            Configuration = obj;

            for(int i = 0; i < _requestedWalkSpeeds.Count; i++)
            {
                GetCharacterWalkSpeed(_requestedWalkSpeeds[i]);
            }
            _requestedWalkSpeeds.Clear();
            IsInitialized = true;
        }

        ~CharacterFacade()
        {
            MessageRouter.RemoveListener<NewCharacterUnlockedMessage>(OnNewCharacterUnlockedMessageReceived);
        }

        /// <summary>
        /// Ignores ids that are not yet in the cache. A first unlock stores the message's item,
        /// which is null if it is not a PlayerItemCharacter. An item that is already set is updated
        /// through Copy, so the same PlayerItem instance is kept.
        /// </summary>
        private void OnNewCharacterUnlockedMessageReceived(NewCharacterUnlockedMessage obj)
        {
            if (_charInfoList.TryGetValue(obj.NewItem.ItemId, out var characterInfo) == false)
            {
                return;
            }

            //Si no hemos desbloqueado el personaje aún le guardamos la info del nuevo item.
            if (characterInfo.PlayerItem == null)
            {
                characterInfo.PlayerItem = obj.NewItem as PlayerItemCharacter;
            }
            else
            {
                characterInfo.PlayerItem.Copy(obj.NewItem as PlayerItemCharacter);
            }

            OnCharacterUnlocked?.Invoke(characterInfo);
        }

        public event Action<CharacterDataInfo> OnCharacterUnlocked;

        /// <summary>
        /// The id must resolve to a character, because GetTazoIndex reads the result without a null
        /// check.
        /// </summary>
        public Indexed2DValue GetTazoIndexByCharacterId(string characterId, int defaultEvolution = 0)
        {
            var characterInfo = GetCharacterByGameItemId(characterId);
            return GetTazoIndex(characterInfo, defaultEvolution);
        }

        public Indexed2DValue GetTazoIndexByCharacterPieceId(string characterPieceId, int defaultEvolution = 0)
        {
            var characterInfo = GetCharacterByCharPieceId(characterPieceId);
            return GetTazoIndex(characterInfo, defaultEvolution);
        }

        /// <summary>
        /// Pairs the rarity value with an evolution level. An unlocked character uses
        /// PlayerItem.EvolutionLevel and a locked one uses defaultEvolution. For example, a locked
        /// character with rarity value 2 and the default gives (2, 0).
        /// </summary>
        public Indexed2DValue GetTazoIndex(CharacterDataInfo character, int defaultEvolution = 0)
        {
            var currentEvolution = character.PlayerItem != null ? character.PlayerItem.EvolutionLevel : defaultEvolution;

            return GetTazoIndex((int)character.GameItem.Rarity, currentEvolution);
        }

        public Indexed2DValue GetTazoIndex(int rarity, int evolution)
        {
            return new Indexed2DValue(rarity, evolution);
        }

        /// <summary>
        /// Resolves a character piece to its owning character. Returns null when the id is not a
        /// CharacterPiece game item.
        /// </summary>
        public CharacterDataInfo GetCharacterByCharPieceId(string itemId)
        {
            var characterPiece = _gameItemFacade.GetGameItemById(itemId, GameItemType.CharacterPiece) as GICharacterPiece;
            return characterPiece != null ? GetCharacterByGameItemId(characterPiece.CharacterId) : null;
        }

        /// <summary>
        /// Scans only cached entries, so a character not yet in the cache is not found. Returns
        /// null when nothing matches.
        /// </summary>
        public CharacterDataInfo GetCharacterByPlayerItemId(string playerItemId)
        {
            return _charInfoList.Values.FirstOrDefault(item => item.PlayerItem != null && item.PlayerItem.PlayerItemId == playerItemId);
        }

        /// <summary>
        /// Considers only cached entries; call GetCharactersList first to include every character.
        /// </summary>
        public List<CharacterDataInfo> GetUnlockedCharactersList()
        {
            return _charInfoList.Values.Where(item => item.PlayerItem != null).ToList();
        }

        /// <summary>
        /// Appends to the list rather than clearing it, and returns the number of entries added.
        /// For example, a list holding 3 entries, with 2 unlocked cached characters, ends with 5
        /// entries and the method returns 2.
        /// </summary>
        public int GetUnlockedCharactersListNonAlloc(List<CharacterDataInfo> result)
        {
            int originalCount = result.Count;
            foreach (var value in _charInfoList)
            {
                var characterInfo = value.Value;
                if (characterInfo.PlayerItem != null)
                {
                    result.Add(characterInfo);

                }
            }

            return result.Count - originalCount;
        }

        /// <summary>
        /// Only the latest request completes: a running coroutine is stopped and its callback is
        /// never invoked. The id must resolve to a character, because the coroutine dereferences
        /// it.
        /// </summary>
        public void GetEvolutionProgress(string characterId, Action<List<EvolutionModel>> callback)
        {
            if (_evolutionProgressCoroutine != null)
            {
                EventProxy.StopCoroutine(_evolutionProgressCoroutine);
                _evolutionProgressCoroutine = null;
            }

            var characterInfo = GetCharacterByGameItemId(characterId);

            _evolutionProgressCoroutine = EventProxy.StartCoroutine(GetEvolutionProgressCR(characterInfo, callback));
        }

        /// <summary>
        /// Spreads the work over frames by yielding between steps, and invokes the callback at the
        /// last step.
        /// </summary>
        private IEnumerator GetEvolutionProgressCR(CharacterDataInfo characterInfo, Action<List<EvolutionModel>> callback)
        {
            yield return null;

            var skillDataProvider = PrankDataProviderFactory.GetFactory().GetSkillDataProvider();

            yield return null;

            var characterDataProvider = PrankDataProviderFactory.GetFactory().GetCharacterDataProvider(characterInfo.GameItem.Id);

            yield return null;

            var skillUnlocksPerLevel = new List<string>();

            characterDataProvider.GetEvolutionSkillUnlocks(skillUnlocksPerLevel);

            yield return null;

            using (var skillUnlocks = PooledList<string>.Get(skillUnlocksPerLevel))
            using (var loadedSkills = PooledList<ISkill>.Get())
            {
                yield return null;

                // Null or empty ids are dropped before the load request.
                skillUnlocks.RemoveAll(string.IsNullOrEmpty);

                yield return null;

                var done = false;
                // The completion callback sets done, and the loop below polls it once per frame.
                // Both pooled lists are returned to the pool when the using block ends.
                skillDataProvider.GetSkillsAsync(skillUnlocks, loadedSkills, () => done = true);

                while (done == false)
                {
                    yield return null;
                }

                yield return null;
            }

            var evolutionList = new List<EvolutionModel>();

            // Covers levels above the current one, up to and including the maximum. For example,
            // current 2 and max 5 gives levels 3, 4 and 5, and only those with any unlock are
            // kept. A character already at its maximum yields an empty list.
            for (int i = characterInfo.EvolutionLevel + 1; i <= characterInfo.MaxEvolution; i++)
            {
                var evoInfo = new EvolutionModel(characterInfo, i, characterDataProvider, skillDataProvider, _resourceSearchFacade, _inventoryFacade, _storeLinkFacade, _gameItemFacade, _localizationService);
                if (evoInfo.HasAnyUnlock)
                {
                    evolutionList.Add(evoInfo);
                }
            }

            yield return null;

            callback(evolutionList);
        }

        /// <summary>
        /// Returns null for a null or empty id, or for one that is not a Character game item.
        /// Otherwise it returns the cached entry, creating and caching it on first use.
        /// </summary>
        public CharacterDataInfo GetCharacterByGameItemId(string itemId)
        {
            if (string.IsNullOrEmpty(itemId))
            {
                return null;
            }

            if (_charInfoList.TryGetValue(itemId, out var info))
            {
                return info;
            }

            var character = _gameItemFacade.GetGameItemById(itemId, GameItemType.Character) as GICharacter;
            if (character == null)
            {
                return null;
            }

            info = new CharacterDataInfo(character, _gameItemFacade, _inventoryFacade, _assetFacade);
            _charInfoList.Add(itemId, info);
            return info;
        }

        public List<CharacterDataInfo> GetCharactersByGameItemId(List<string> itemIdList)
        {
            var result = new List<CharacterDataInfo>();

            GetCharactersByGameItemIdNonAlloc(itemIdList, result);

            return result;
        }

        /// <summary>
        /// Appends to the list without clearing it and skips ids that are not characters. Ids must
        /// be non-null because they are used directly as dictionary keys. A repeated id adds the
        /// same instance twice.
        /// </summary>
        public void GetCharactersByGameItemIdNonAlloc(List<string> itemIdList, IList<CharacterDataInfo> list)
        {
            for(int i = 0; i < itemIdList.Count; i++)
            {
                var itemId = itemIdList[i];

                if (_charInfoList.TryGetValue(itemId, out var info) == false)
                {
                    var character = _gameItemFacade.GetGameItemById(itemId, GameItemType.Character) as GICharacter;
                    if (character == null)
                    {
                        continue;
                    }

                    info = new CharacterDataInfo(character, _gameItemFacade, _inventoryFacade, _assetFacade);
                    list.Add(info);
                    _charInfoList.Add(itemId, info);
                }
                else
                {
                    list.Add(info);
                }
            }
        }

        /// <summary>
        /// Goes through GetCharactersList, so every character ends up cached. Matching is ordinal
        /// and case-sensitive, and results are appended to the list.
        /// </summary>
        public void GetCharactersByRegionId(string regionId, List<CharacterDataInfo> list)
        {
            var charInfoList = GetCharactersList();

            for (var i = 0; i < charInfoList.Count; i++)
            {
                if (string.Equals(charInfoList[i].RegionData.Id, regionId,
                    StringComparison.Ordinal))
                {
                    list.Add(charInfoList[i]);
                }
            }
        }

        /// <summary>
        /// When the game-item character count equals the cache count, the cache is taken as
        /// complete and returned as it is. Otherwise each missing character is created, cached and
        /// added. The returned list is a new List, so changing it does not touch the cache.
        /// </summary>
        public List<CharacterDataInfo> GetCharactersList()
        {
            var result = _charInfoList.Values.ToList();

            var gameItemCharacterList = _gameItemFacade.GetGameItemsByType<GICharacter>();
            if (gameItemCharacterList.Count == _charInfoList.Count)
            {
                return result;
            }

            for (int i = 0; i < gameItemCharacterList.Count; i++)
            {
                if (_charInfoList.ContainsKey(gameItemCharacterList[i].Id) == false)
                {
                    var newCharInfo = new CharacterDataInfo(gameItemCharacterList[i], _gameItemFacade, _inventoryFacade, _assetFacade);
                    result.Add(newCharInfo);
                    _charInfoList.Add(gameItemCharacterList[i].Id, newCharInfo);
                }
            }

            return result;
        }

        /// <summary>
        /// Adds the weighted stats and a flat 30, scales the sum by 0.95 plus 0.05 per evolution
        /// level, and rounds the result. For example, attack 10, defense 10, health 100 and speed
        /// 10 at evolution 1 give 42.5 + 17.5 + 100 + 43.33 + 30 = 233.33, times 1.0, which is 233.
        /// At evolution 0 the factor 0.95 gives 222.
        /// </summary>
        public static int CalculatePower(int attack, int defense, int health, int speed, int currentEvo)
        {
            const float attackWeight = 2.5f;
            const float defenseWeight = 2.5f;
            const float speedWeight = 3.3333333f;

            const float attackMod = 1.7f;
            const float defenseMod = 0.7f;
            const float speedMod = 1.3f;

            const float evoMod = 0.95f;
            const float evoCoef = 0.05f;

            const float powerMod = 30;

            var attackPower = attack * attackWeight * attackMod;
            var defensePower = defense * defenseWeight * defenseMod;
            var healthPower = health;
            var speedPower = speed * speedWeight * speedMod;

            var evoPower = currentEvo * evoCoef + evoMod;

            var power = (attackPower + defensePower + healthPower + speedPower + powerMod) * evoPower;

            return Mathf.RoundToInt(power);
        }

        /// <summary>
        /// Looks the character up by name through the game items, then caches it by its id, so
        /// id-based lookups share the same instance.
        /// </summary>
        public CharacterDataInfo GetCharacterByName(string charName)
        {
            var character = _gameItemFacade.GetGameItemByName(charName, GameItemType.Character) as GICharacter;
            if (character == null)
            {
                return null;
            }

            if (_charInfoList.TryGetValue(character.Id, out var info))
            {
                return info;
            }

            info = new CharacterDataInfo(character, _gameItemFacade, _inventoryFacade, _assetFacade);
            _charInfoList.Add(character.Id, info);
            return info;
        }

        /// <summary>
        /// Before the configuration has loaded, the request is queued and its callback runs later
        /// from OnCharConfigLoaded. Afterwards the callback runs synchronously, before this method
        /// returns.
        /// </summary>
        public void GetCharacterWalkSpeed(string characterName, string characterId, object context, CharacterWalkSpeedDelegate callback)
        {
            var walkSpeedRequest = new WalkSpeedRequest(characterName, characterId, context, callback);

            if(Configuration == null)
            {
                _requestedWalkSpeeds.Add(walkSpeedRequest);
                return;
            }

            GetCharacterWalkSpeed(walkSpeedRequest);
        }

        /// <summary>
        /// Answers with speed 1 whenever the configuration, the character's entry or its behavior
        /// data is missing.
        /// </summary>
        private void GetCharacterWalkSpeed(WalkSpeedRequest walkSpeedRequest)
        {
            var configuration = Configuration;
            if (configuration == null)
            {
                walkSpeedRequest.Callback(walkSpeedRequest.Context, 1);
                return;
            }

            var characterData = configuration.GetConfigForCharacter(walkSpeedRequest.Name, walkSpeedRequest.Id);
            if (characterData == null)
            {
                walkSpeedRequest.Callback(walkSpeedRequest.Context, 1);
                return;
            }

            var characterBehavior = characterData.CharacterBehavior;
            if (characterBehavior == null)
            {
                walkSpeedRequest.Callback(walkSpeedRequest.Context, 1);
                return;
            }

            walkSpeedRequest.Callback(walkSpeedRequest.Context, characterBehavior.WalkSpeed);
        }

        /// <summary>
        /// Holds the arguments of one walk-speed call so that it can be answered after the
        /// configuration loads.
        /// </summary>
        private class WalkSpeedRequest
        {
            public readonly string Name;
            public readonly string Id;
            public readonly object Context;
            public readonly CharacterWalkSpeedDelegate Callback;

            public WalkSpeedRequest(string name, string id, object context, CharacterWalkSpeedDelegate callback)
            {
                Name = name;
                Id = id;
                Context = context;
                Callback = callback;
            }
        }
    }
}
