/*
 * Keeps an in-memory cache of game item models loaded from the server's ListModels response,
 * indexed both by item id and by GameItemType. Initialize, RefreshListModels and UpdateDataModel
 * each send the request, and OnSuccess stores the data model version, records the response time,
 * starts a worker thread that turns every list in the response into GI model objects, and asks for
 * game titles at the same time. The worker and the title callback both write through CacheValues,
 * which adds each new id to its type bucket, the all-items Unknown bucket and the id map, and
 * copies data into the existing object when an id is already cached. Status goes to Initializing
 * before the worker starts and ends at Ready or Error, and UpdateDataModel waits on that to run
 * its callback. The lookup methods read the two dictionaries directly.
 */
using Frictionless;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.Util.Collections;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Base;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;
using Branevia.Pepe.Core.PepePlatform.Services.Tutorial;
using Branevia.Util;
using Pepe.Client.Services;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model.Request;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service.Item.Authenticated;
using Pepe.Client.Services.Service.Title;
using Pepe.Client.Services.Transport.Data.Game.Item.Title;
using Pepe.Client.Services.Transport.Model;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem
{
    /// <summary>
    /// The two dictionaries are shared between the caller's thread and the conversion worker; every
    /// write goes through CacheValues or GetGameItemSource, which both hold _cacheLock while they
    /// change them.
    /// </summary>
    public class GameItemServiceOnline : BaseGameItemService
    {
        /// <summary>
        /// One object per id across all types. CacheValues keeps the first instance it sees for an
        /// id and later calls Copy on that instance, so the instance every bucket holds for an id
        /// is the same object as the one stored here.
        /// </summary>
        private readonly Dictionary<string, GIModel> _itemsById;
        /// <summary>
        /// The Unknown key is added in the constructor and collects every cached item, which is why
        /// lookups that default to Unknown scan everything. Each id appears at most once in each
        /// list, because CacheValues only appends when the id is new to _itemsById.
        /// </summary>
        private readonly Dictionary<GameItemType, List<GIModel>> _itemsByType;
        
        /// <summary>
        /// Replaced with a new dictionary built from the Reward bucket on every conversion run,
        /// then handed to the constructors of crates, gachas, actions, recipes, experience and
        /// products. Until a run reaches that point it is the empty dictionary created here.
        /// </summary>
        private Dictionary<string, GIReward> _rewardsDictionary = new Dictionary<string, GIReward>();

        /// <summary>
        /// Reused by AddClientSideGameItem so a single item can be passed to CacheValues without a
        /// new list each call; CacheValues copies the items out and never stores the list itself,
        /// so clearing it on the next call is harmless.
        /// </summary>
        private List<GIModel> _singleItemList = new List<GIModel>(1);
        
        /// <summary>
        /// Written just before each ListModels request and read in OnSuccess; a later request
        /// overwrites it, so the measured time is always relative to the most recent send.
        /// </summary>
        private DateTime _analyticsListModelsRequestStart;

        /// <summary>
        /// Held by CacheValues and GetGameItemSource around changes to _itemsByType and _itemsById.
        /// </summary>
        private readonly object _cacheLock = new object();

        public GameItemServiceOnline(ClientServices pParent) : base(pParent)
        {
            _itemsById = new Dictionary<string, GIModel>();
            // The comparer decides key equality for every lookup in this dictionary. The Unknown
            // bucket is seeded here so CacheValues can read it with the indexer without checking
            // that it exists.
            _itemsByType = new Dictionary<GameItemType, List<GIModel>>(new GameItemTypeComparer())
            {
                {
                    GameItemType.Unknown, new List<GIModel>()
                }
            };
        }

        #region inherit
        /// <summary>
        /// Only entry point that sets Status to Requesting; the request's last argument is false
        /// here, while UpdateDataModel passes true.
        /// </summary>
        public override void Initialize()
        {
            // Taken before the request is sent so the time OnSuccess reports covers the whole
            // round trip up to the callback.
            _analyticsListModelsRequestStart = DateTime.Now;
            Status = EStatus.Requesting;
            PepePlatformFacade.Instance().MakeRequest<TListModelsResponse, ErrorResponse>(
                new ListModels(
                    new TListModelsRequest(),
                    OnSuccess,
                    OnListItemsError),
                false);
        }

        /// <summary>
        /// Sends the same request as Initialize but leaves Status alone, so Status keeps its
        /// current value until OnSuccess moves it to Initializing.
        /// </summary>
        public override void RefreshListModels()
        {
            _analyticsListModelsRequestStart = DateTime.Now;
            PepePlatformFacade.Instance().MakeRequest<TListModelsResponse, ErrorResponse>(
                new ListModels(
                    new TListModelsRequest(),
                    OnSuccess,
                    OnListItemsError),
                false);
        }

        public override void Dispose()
        {
            // Clears the version stored on the facade before the base class disposes, so the
            // facade no longer holds the version of the models cached here.
            PepePlatformFacade.Instance().DataModelVersion = string.Empty;
            base.Dispose();
        }
        
        /// <summary>
        /// Order matters: Status becomes Initializing before the worker thread starts, so anything
        /// waiting for Ready or Error cannot see a value left over from an earlier load. The worker
        /// alone sets the final Status.
        /// </summary>
        private void OnSuccess(TListModelsResponse response)
        {
            PepePlatformFacade.Instance().DataModelVersion = response.DataModelVersion;
            Status = EStatus.Initializing;
            // Elapsed time from the latest send to this callback; a request sent at time t and
            // answered at t plus 1.25 seconds reports a 1.25 second span.
            TimeSpan responseTime = DateTime.Now - _analyticsListModelsRequestStart;
            AnalyticsManager.Instance.TrackListModelsRequest(responseTime, "ListModels");
            // A new thread is created for each response, and the response is passed as the start
            // parameter and cast back inside Thrift2GameItemsCache.
            Thread thread = new Thread(Thrift2GameItemsCache);
            thread.Start(response);
            // Titles are requested straight away instead of after the worker finishes, so the
            // PlayerTitle bucket can fill while conversion is still running; both paths write
            // through CacheValues under the lock.
            GetTitles();
        }

        public override void AfterInitialize()
        {
            //do nothing
        }

        /// <summary>
        /// True as soon as a bucket exists for the type, even an empty one: GetGameItemSource
        /// creates empty buckets on lookup, so querying a type first is enough to make this return
        /// true. Unknown is always present.
        /// </summary>
        public override bool HasType(GameItemType type)
        {
            return _itemsByType.ContainsKey(type);
        }

        /// <summary>
        /// Only the first item in the TutorialConfig bucket is updated, and only if it is a
        /// GITutorialConfig; when the bucket is missing or its first entry is another class,
        /// nothing happens and models is not read.
        /// </summary>
        public override void SetTutorialModels(TutorialModelsContent models)
        {
            if(_itemsByType.ContainsKey(GameItemType.TutorialConfig))
            {
                GITutorialConfig itemModel = _itemsByType[GameItemType.TutorialConfig].FirstOrDefault() as GITutorialConfig;
                if(itemModel != null)
                {
                    itemModel.SetMarkerConfig(models.MarkerConfig);
                    itemModel.SetFeatureMarkerConfig(models.FeatureMarkerConfig);
                }
            }
        }
        #endregion
        
        /// <summary>
        /// Reloads the models and runs action once the new data is cached. The request passes true
        /// as its last argument, unlike Initialize and RefreshListModels.
        /// </summary>
        public override void UpdateDataModel(Action action)
        {
            // The facade's version stays blank from here until OnSuccess stores the version in the
            // new response.
            PepePlatformFacade.Instance().DataModelVersion = String.Empty;
            Action<TListModelsResponse> onSuccessAction = response =>
            {
                // The action is invoked only on success, once the new models are cached. On error
                // OnListItemsError runs, or the conversion fails, and the action is never called.
                OnSuccess(response);
                // Started after OnSuccess returns, when Status is already Initializing, so the
                // wait in InvokeWhenCached cannot pass before the worker ends.
                EventProxy.StartCoroutine(InvokeWhenCached(action));
            };
            PepePlatformFacade.Instance().MakeRequest<TListModelsResponse, ErrorResponse>(
                new ListModels(
                    new TListModelsRequest(),
                    onSuccessAction,
                    OnListItemsError),
                true);
        }

        /// <summary>
        /// Waits for the worker thread that OnSuccess started: it leaves Status at Ready when every
        /// model is cached, or at Error when the conversion fails.
        /// </summary>
        private IEnumerator InvokeWhenCached(Action action)
        {
            // Unity polls the predicate once per frame, reading the Status value that the worker
            // thread writes.
            yield return new WaitUntil(() => Status != EStatus.Initializing);
            if(Status == EStatus.Ready) action?.Invoke();
        }
        
        /// <summary>
        /// Appends matches in the order of gameItemIdList. Ids that are not cached or whose item is
        /// not a T are skipped, and repeated ids are appended again: ids a, x, a with a cached as T
        /// and x unknown add a twice.
        /// </summary>
        public override void GetGameItemsById<T>(IList<T> append, IList<string> gameItemIdList)
        {
            for(int i = 0; i < gameItemIdList.Count; ++i)
            {
                GIModel gameItem;
                if(_itemsById.TryGetValue(gameItemIdList[i], out gameItem))
                {
                    T item = gameItem as T;
                    if(item != null)
                    {
                        append.Add(item);
                    }
                }
            }
        }
        
        /// <summary>
        /// Scans one bucket in list order and appends every item that is a T and passes filter.
        /// With the default Unknown type this runs over every cached item, letting T alone select
        /// the class.
        /// </summary>
        public override void GetGameItemsByType<T>(IList<T> append, GameItemType giType = GameItemType.Unknown, Predicate<T> filter = null)
        {
            // A null filter is replaced by the base class's predicate so the loop can always call
            // filter.
            if(filter == null) filter = BaseGameItemService.DummyFindPredicate;
            // Asking for a type with no bucket creates an empty one through GetGameItemSource, so
            // the loop simply runs zero times.
            List<GIModel> gameItemSource = GetGameItemSource(giType);
            for(int i = 0; i < gameItemSource.Count; ++i)
            {
                T item = gameItemSource[i] as T;
                if(item != null && filter(item))
                {
                    append.Add(item);
                }
            }
        }
        
        /// <summary>
        /// Same scan as the list overload, keyed by item id. Ids are unique within one bucket, but
        /// Dictionary.Add throws ArgumentException when append already holds one of the matched
        /// ids, so a pre-filled dictionary must not overlap the result.
        /// </summary>
        public override void GetGameItemsByType<T>(Dictionary<string, T> append, GameItemType giType = GameItemType.Unknown, Predicate<T> filter = null)
        {
            if(filter == null) filter = BaseGameItemService.DummyFindPredicate;
            List<GIModel> gameItemSource = GetGameItemSource(giType);
            for(int i = 0; i < gameItemSource.Count; ++i)
            {
                T item = gameItemSource[i] as T;
                if(item != null && filter(item))
                {
                    append.Add(item.Id, item);
                }
            }
        }
        
        /// <summary>
        /// Returns the cache's own list, not a copy, so changes a caller makes to it change the
        /// cache. Unlike GetGameItemSource it creates no bucket and returns null when the type has
        /// none.
        /// </summary>
        public override List<GIModel> GetGameItemsSourceByType(GameItemType giType = GameItemType.Unknown)
        {
            List<GIModel> result;
            _itemsByType.TryGetValue(giType, out result);
            return result;
        }
        
        /// <summary>
        /// Linear scan comparing names with ordinal, case-insensitive matching, so "potion" matches
        /// an item named "Potion". The first matching item that is also a T is returned; a name
        /// match of another class is skipped and the scan goes on. Returns null when nothing
        /// matches.
        /// </summary>
        public override T GetGameItemByName<T>(string gameItemName, GameItemType giType = GameItemType.Unknown)
        {
            List<GIModel> gameItemSource = GetGameItemSource(giType);
            for(int i = 0; i < gameItemSource.Count; ++i)
            {
                if(!string.Equals(gameItemName, gameItemSource[i].Name, StringComparison.OrdinalIgnoreCase)) continue;
                T item = gameItemSource[i] as T;
                if(item != null) return item;
            }
            return null;
        }
        
        /// <summary>
        /// giType is not used: the id map spans every type, so the lookup is by id alone. Returns
        /// null when the id is not cached or the item is not a T; a null id makes
        /// Dictionary.TryGetValue throw ArgumentNullException.
        /// </summary>
        public override T GetGameItemById<T>(string gameItemId, GameItemType giType = GameItemType.Unknown)
        {
            GIModel gameItem;
            _itemsById.TryGetValue(gameItemId, out gameItem);
            return gameItem as T;
        }

        /// <summary>
        /// Returns the bucket cast to List&lt;T&gt;. The bucket is a List&lt;GIModel&gt;, and a
        /// list type only converts to a list of the same element type, so the result is non-null
        /// only when T is GIModel itself; it is also null when the type has no bucket.
        /// </summary>
        public override IList<T> GetGameItemByName<T>(GameItemType type)
        {
            List<GIModel> list;
            _itemsByType.TryGetValue(type, out list);
            return list as List<T>;
        }

        /// <summary>
        /// Always returns a list: on a miss it adds an empty bucket under the lock. That bucket is
        /// the same list CacheValues later finds and fills, so a list fetched before loading
        /// finishes gains items afterwards.
        /// </summary>
        private List<GIModel> GetGameItemSource(GameItemType giType)
        {
            List<GIModel> source;
            lock(_cacheLock)
            {
                if(_itemsByType.TryGetValue(giType, out source)) return source;
                source = new List<GIModel>();
                _itemsByType.Add(giType, source);
            }
            return source;
        }

        /// <summary>
        /// Reports the failed request as a critical GameItem service error. Status is not changed
        /// here, so after a failed Initialize it stays at Requesting.
        /// </summary>
        private void OnListItemsError(ErrorResponse obj)
        {
            NotifyCriticalError(ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.GameItem, obj));
        }

        /// <summary>
        /// Runs on a worker thread started by OnSuccess. It writes the same dictionaries that
        /// main-thread lookups read, with no locking on reads, so readers can see a half-filled cache until
        /// Status turns Ready. The blocks are ordered by dependency: rewards before anything that
        /// resolves rewards, gacha before gacha prioritisation, crates before alliance crate
        /// events.
        /// </summary>
        private void Thrift2GameItemsCache(object o)
        {
            try
            {
                ////////// Marshalling
                TListModelsResponse data = (TListModelsResponse)o;
                // Each block runs only when its section of the response is present. A null section
                // leaves that type's bucket as it was, so on a reload the items already cached for
                // it stay; an empty section does the same, since CacheValues ignores empty lists.
                if(data.HouseListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.HouseListResponse.HouseList.Count; i++)
                    {
                        items.Add(new GIHouseBuilding(data.HouseListResponse.HouseList[i]));
                    }
                    CacheValues(GameItemType.BuildingHouse, items);
                }
                if(data.BankListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.BankListResponse.BankList.Count; i++)
                    {
                        items.Add(new GIBankBuilding(data.BankListResponse.BankList[i]));
                    }
                    CacheValues(GameItemType.BuildingBank, items);
                }
                if(data.PeriodicRewardTypeListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.PeriodicRewardTypeListResponse.PeriodicRewardTypeList.Count; i++)
                    {
                        items.Add(new GIPeriodicReward(data.PeriodicRewardTypeListResponse.PeriodicRewardTypeList[i]));
                    }
                    CacheValues(GameItemType.PeriodicReward, items);
                }
                // Tutorial steps and configs are converted only while no TutorialStep bucket
                // exists, so a reload keeps the ones already cached. An empty step list adds no
                // bucket, so the next load tries again; an empty bucket created earlier by a
                // lookup also skips this block.
                if(!_itemsByType.ContainsKey(GameItemType.TutorialStep))
                {
                    List<GIModel> items = new List<GIModel>();
                    if(data.TutorialStepListResponse != null)
                    {
                        for(int i = 0; i < data.TutorialStepListResponse.TutorialStepList.Count; i++)
                        {
                            items.Add(new GITutorialStep(data.TutorialStepListResponse.TutorialStepList[i]));
                        }
                    }
                    CacheValues(GameItemType.TutorialStep, items);
                    if(data.TutorialConfigListResponse != null)
                    {
                        List<GIModel> configItems = new List<GIModel>();
                        for(int i = 0; i < data.TutorialConfigListResponse.TutorialConfigList.Count; i++)
                        {
                            // Each config gets the step list built just above, not the cached
                            // bucket, so it sees exactly the steps from this response, which are
                            // the same objects CacheValues stored when this block ran.
                            configItems.Add(new GITutorialConfig(data.TutorialConfigListResponse.TutorialConfigList[i], items));
                        }
                        CacheValues(GameItemType.TutorialConfig, configItems);
                    }
                }
                if(data.AccountExperienceListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.AccountExperienceListResponse.AccountExperienceList.Count; i++)
                    {
                        items.Add(new GIAccountExperience(data.AccountExperienceListResponse.AccountExperienceList[i]));
                    }
                    CacheValues(GameItemType.AccountExperience, items);
                }
                if(data.CharacterListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.CharacterListResponse.CharacterList.Count; i++)
                    {
                        items.Add(new GICharacter(data.CharacterListResponse.CharacterList[i]));
                    }
                    CacheValues(GameItemType.Character, items);
                }
                if(data.CharacterPieceListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.CharacterPieceListResponse.CharacterPieceList.Count; i++)
                    {
                        items.Add(new GICharacterPiece(data.CharacterPieceListResponse.CharacterPieceList[i]));
                    }
                    CacheValues(GameItemType.CharacterPiece, items);
                }
                if(data.MaterialListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.MaterialListResponse.MaterialList.Count; i++)
                    {
                        items.Add(new GIMaterial(data.MaterialListResponse.MaterialList[i]));
                    }
                    CacheValues(GameItemType.Material, items);
                }
                if(data.PotionListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.PotionListResponse.PotionList.Count; i++)
                    {
                        items.Add(new GIPotion(data.PotionListResponse.PotionList[i]));
                    }
                    CacheValues(GameItemType.Potion, items);
                }
                if(data.TokenListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.TokenListResponse.TokenList.Count; i++)
                    {
                        items.Add(new GIToken(data.TokenListResponse.TokenList[i]));
                    }
                    CacheValues(GameItemType.Token, items);
                }
                if(data.CurrencyListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.CurrencyListResponse.CurrencyList.Count; i++)
                    {
                        items.Add(new GICurrency(data.CurrencyListResponse.CurrencyList[i]));
                    }
                    CacheValues(GameItemType.Currency, items);
                }
                if(data.RegionListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.RegionListResponse.RegionList.Count; i++)
                    {
                        items.Add(new GIRegion(data.RegionListResponse.RegionList[i]));
                    }
                    CacheValues(GameItemType.Region, items);
                }
                if(data.AccountProgressionListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.AccountProgressionListResponse.AccountProgressionList.Count; i++)
                    {
                        items.Add(new GIPlayerProgression(data.AccountProgressionListResponse.AccountProgressionList[i]));
                    }
                    CacheValues(GameItemType.PlayerProgression, items);
                }
                if(data.LevelCurveListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.LevelCurveListResponse.LevelCurveList.Count; i++)
                    {
                        items.Add(new GILevelCurve(data.LevelCurveListResponse.LevelCurveList[i]));
                    }
                    CacheValues(GameItemType.LevelCurve, items);
                }
                if(data.CompetitivePlayConfigListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.CompetitivePlayConfigListResponse.CompetitivePlayConfigList.Count; i++)
                    {
                        items.Add(new GIBattleConfig(data.CompetitivePlayConfigListResponse.CompetitivePlayConfigList[i]));
                    }
                    CacheValues(GameItemType.BattleConfiguration, items);
                }
                if(data.PusherConfigListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.PusherConfigListResponse.PusherConfigList.Count; i++)
                    {
                        items.Add(new GIPusherConfig(data.PusherConfigListResponse.PusherConfigList[i]));
                    }
                    CacheValues(GameItemType.PusherConfiguration, items);
                }
                if(data.GenericItemListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.GenericItemListResponse.GenericItemList.Count; i++)
                    {
                        items.Add(new GIGenericItem(data.GenericItemListResponse.GenericItemList[i]));
                    }
                    CacheValues(GameItemType.GenericItem, items);
                }
                if(data.CharacterConfigListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.CharacterConfigListResponse.CharacterConfigList.Count; i++)
                    {
                        items.Add(new GICharacterConfig(data.CharacterConfigListResponse.CharacterConfigList[i]));
                    }
                    CacheValues(GameItemType.CharacterConfig, items);
                }
                if(data.ExternalPriceReferencesListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.ExternalPriceReferencesListResponse.ExternalPriceReferencesList.Count; i++)
                    {
                        items.Add(new GIExternalPriceReferences(data.ExternalPriceReferencesListResponse.ExternalPriceReferencesList[i]));
                    }
                    CacheValues(GameItemType.ExternalPriceReferences, items);
                }
                if(data.CompetitivePlayFeatureListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.CompetitivePlayFeatureListResponse.CompetitivePlayFeatureList.Count; i++)
                    {
                        items.Add(new GICompetitivePlayFeature(data.CompetitivePlayFeatureListResponse.CompetitivePlayFeatureList[i]));
                    }
                    CacheValues(GameItemType.CompetitivePlayUnlocker, items);
                }
                if(data.BankFeatureListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.BankFeatureListResponse.BankFeatureList.Count; i++)
                    {
                        items.Add(new GIBankFeature(data.BankFeatureListResponse.BankFeatureList[i]));
                    }
                    CacheValues(GameItemType.BankUnlocker, items);
                }
                // Rewards are cached before the reward dictionary is built, and every later block
                // that takes _rewardsDictionary needs them in place.
                if(data.RewardListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.RewardListResponse.RewardList.Count; i++)
                    {
                        items.Add(new GIReward(data.RewardListResponse.RewardList[i]));
                    }
                    CacheValues(GameItemType.Reward, items);
                }
                // Must run after the Reward block and before every block that takes
                // _rewardsDictionary. Throws KeyNotFoundException if no Reward type was ever
                // cached, because CacheValues adds no key for an empty list and the catch below
                // then fails the service. Duplicate reward ids would also throw here.
                _rewardsDictionary = _itemsByType[GameItemType.Reward].ToDictionary(item => item.Id, item => item as GIReward);
                if(data.CrateListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.CrateListResponse.CrateList.Count; i++)
                    {
                        // From here on the constructors receive the reward dictionary built from
                        // all cached rewards, including rewards kept from an earlier load when the
                        // current response had none.
                        items.Add(new GICrate(_rewardsDictionary, data.CrateListResponse.CrateList[i]));
                    }
                    CacheValues(GameItemType.Crate, items);
                }
                if(data.GachaListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.GachaListResponse.GachaList.Count; i++)
                    {
                        items.Add(new GIGacha(_rewardsDictionary, data.GachaListResponse.GachaList[i]));
                    }
                    CacheValues(GameItemType.Gacha, items);
                }

                if(data.GachaPrioritizationListResponse != null)
                {
                    // Reads the Gacha bucket with the indexer, so a prioritization list arriving
                    // when no gacha was ever cached throws KeyNotFoundException and the catch
                    // below fails the service. The list passed is the live bucket, not a copy.
                    List<GIModel> source = _itemsByType[GameItemType.Gacha];
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.GachaPrioritizationListResponse.GachaPrioritizationList.Count; i++)
                    {
                        items.Add(new GIGachaPrioritization(source, data.GachaPrioritizationListResponse.GachaPrioritizationList[i]));
                    }
                    CacheValues(GameItemType.GachaConfiguration, items);
                }
                if(data.ActionListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.ActionListResponse.ActionList.Count; i++)
                    {
                        items.Add(new GIAction(_rewardsDictionary, data.ActionListResponse.ActionList[i]));
                    }
                    CacheValues(GameItemType.Action, items);
                }
                if(data.AcquireBuildingRecipeListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.AcquireBuildingRecipeListResponse.AcquireBuildingRecipeList.Count; i++)
                    {
                        items.Add(new GIRecipeAcquireBuilding(_rewardsDictionary, data.AcquireBuildingRecipeListResponse.AcquireBuildingRecipeList[i]));
                    }
                    CacheValues(GameItemType.RecipeAcquireBuilding, items);
                }
                if(data.ConsumePotionRecipeListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.ConsumePotionRecipeListResponse.ConsumePotionRecipeList.Count; i++)
                    {
                        items.Add(new GIRecipeConsumePotion(_rewardsDictionary, data.ConsumePotionRecipeListResponse.ConsumePotionRecipeList[i]));
                    }
                    CacheValues(GameItemType.RecipeConsumePotion, items);
                }
                if(data.UnlockCharacterRecipeListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.UnlockCharacterRecipeListResponse.UnlockCharacterRecipeList.Count; i++)
                    {
                        items.Add(new GIRecipeUnlockCharacter(_rewardsDictionary, data.UnlockCharacterRecipeListResponse.UnlockCharacterRecipeList[i]));
                    }
                    CacheValues(GameItemType.RecipeUnlockCharacter, items);
                }
                if(data.UpgradeBuildingRecipeListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.UpgradeBuildingRecipeListResponse.UpgradeBuildingRecipeList.Count; i++)
                    {
                        items.Add(new GIRecipeUpgradeBuilding(_rewardsDictionary, data.UpgradeBuildingRecipeListResponse.UpgradeBuildingRecipeList[i]));
                    }
                    CacheValues(GameItemType.RecipeUpgradeBuilding, items);
                }
                if(data.UpgradeCharacterLevelRecipeListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.UpgradeCharacterLevelRecipeListResponse.UpgradeCharacterLevelRecipeList.Count; i++)
                    {
                        items.Add(new GIRecipeUpgradeCharacterLevel(_rewardsDictionary, data.UpgradeCharacterLevelRecipeListResponse.UpgradeCharacterLevelRecipeList[i]));
                    }
                    CacheValues(GameItemType.RecipeUpgradeCharacterLevel, items);
                }
                if(data.UpgradeCharacterQualityRecipeListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.UpgradeCharacterQualityRecipeListResponse.UpgradeCharacterQualityRecipeList.Count; i++)
                    {
                        items.Add(new GIRecipeUpgradeCharacterQuality(_rewardsDictionary, data.UpgradeCharacterQualityRecipeListResponse.UpgradeCharacterQualityRecipeList[i]));
                    }
                    CacheValues(GameItemType.RecipeUpgradeCharacterQuality, items);
                }
                if(data.InstantOpenCrateRecipeListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.InstantOpenCrateRecipeListResponse.InstantOpenCrateRecipeList.Count; i++)
                    {
                        items.Add(new GIRecipeInstantOpenCrate(_rewardsDictionary, data.InstantOpenCrateRecipeListResponse.InstantOpenCrateRecipeList[i]));
                    }
                    CacheValues(GameItemType.RecipeInstantOpenCrate, items);
                }
                if(data.OpenCrateRecipeListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.OpenCrateRecipeListResponse.OpenCrateRecipeList.Count; i++)
                    {
                        items.Add(new GIRecipeOpenCrate(_rewardsDictionary, data.OpenCrateRecipeListResponse.OpenCrateRecipeList[i]));
                    }
                    CacheValues(GameItemType.RecipeOpenCrate, items);
                }
                if(data.UpgradePlayerLevelRecipeListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.UpgradePlayerLevelRecipeListResponse.UpgradePlayerLevelRecipeList.Count; i++)
                    {
                        items.Add(new GIRecipeUpgradePlayerLevel(_rewardsDictionary, data.UpgradePlayerLevelRecipeListResponse.UpgradePlayerLevelRecipeList[i]));
                    }
                    CacheValues(GameItemType.RecipeUpgradePlayerLevel, items);
                }
                if(data.ClaimActionRecipeListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.ClaimActionRecipeListResponse.ClaimActionRecipeList.Count; i++)
                    {
                        items.Add(new GIRecipeClaimAction(_rewardsDictionary, data.ClaimActionRecipeListResponse.ClaimActionRecipeList[i]));
                    }
                    CacheValues(GameItemType.RecipeClaimAction, items);
                }
                if(data.InstantClaimActionRecipeListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.InstantClaimActionRecipeListResponse.InstantClaimActionRecipeList.Count; i++)
                    {
                        items.Add(new GIRecipeInstantClaimAction(_rewardsDictionary, data.InstantClaimActionRecipeListResponse.InstantClaimActionRecipeList[i]));
                    }
                    CacheValues(GameItemType.RecipeInstantClaimAction, items);
                }
                if(data.OpenGachaRecipeListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.OpenGachaRecipeListResponse.OpenGachaRecipeList.Count; i++)
                    {
                        items.Add(new GIRecipeOpenGacha(_rewardsDictionary, data.OpenGachaRecipeListResponse.OpenGachaRecipeList[i]));
                    }
                    CacheValues(GameItemType.RecipeOpenGacha, items);
                }
                if(data.UpgradeCharacterEvolutionRecipeListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.UpgradeCharacterEvolutionRecipeListResponse.UpgradeCharacterEvolutionRecipeList.Count; i++)
                    {
                        items.Add(new GIRecipeCharacterEvolution(_rewardsDictionary, data.UpgradeCharacterEvolutionRecipeListResponse.UpgradeCharacterEvolutionRecipeList[i]));
                    }
                    CacheValues(GameItemType.RecipeCharacterEvolution, items);
                }
                if(data.RewardedLevelCurveListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.RewardedLevelCurveListResponse.RewardedLevelCurveList.Count; i++)
                    {
                        items.Add(new GIExperience(_rewardsDictionary, data.RewardedLevelCurveListResponse.RewardedLevelCurveList[i]));
                    }
                    CacheValues(GameItemType.Experience, items);
                }
                if(data.TransactionProductListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.TransactionProductListResponse.TransactionProductList.Count; i++)
                    {
                        items.Add(new GITransactionProduct(_rewardsDictionary, data.TransactionProductListResponse.TransactionProductList[i]));
                    }
                    CacheValues(GameItemType.TransactionProduct, items);
                }
                if(data.ConversionProductListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.ConversionProductListResponse.ConversionProductList.Count; i++)
                    {
                        items.Add(new GIConversionProduct(_rewardsDictionary, data.ConversionProductListResponse.ConversionProductList[i]));
                    }
                    CacheValues(GameItemType.ConversionProduct, items);
                }
                if(data.AdvertisingProductListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.AdvertisingProductListResponse.AdvertisingProductList.Count; i++)
                    {
                        // Offerwall and asset items are built without the reward dictionary,
                        // unlike the transaction and conversion products above.
                        items.Add(new GIOfferwallProduct(data.AdvertisingProductListResponse.AdvertisingProductList[i]));
                    }
                    CacheValues(GameItemType.OfferwallProduct, items);
                }
                if(data.AssetListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.AssetListResponse.AssetList.Count; i++)
                    {
                        items.Add(new GIAsset(data.AssetListResponse.AssetList[i]));
                    }
                    CacheValues(GameItemType.Asset, items);
                }
                if(data.RaidListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.RaidListResponse.RaidList.Count; i++)
                    {
                        items.Add(new GIRaid(data.RaidListResponse.RaidList[i]));
                    }
                    
                    CacheValues(GameItemType.Raid,items);
                }
                // All live ops event kinds go into this one list and are cached together under
                // LiveOpsEvent; the solo crate block below sits among them but caches its own type
                // and does not touch this list.
                List<GIModel> events = new List<GIModel>();
                if(data.StoreOffersLiveOpsEventListResponse != null)
                {
                    for(int i = 0; i < data.StoreOffersLiveOpsEventListResponse.StoreOffersLiveOpsEventList.Count; i++)
                    {
                        var item = data.StoreOffersLiveOpsEventListResponse.StoreOffersLiveOpsEventList[i];
                        // Store offer entries that fail IsValidData are dropped here; entries of
                        // the other event kinds are not checked before construction.
                        if(GIStoreOfferEvent.IsValidData(item))
                        {
                            events.Add(new GIStoreOfferEvent(item));
                        }
                    }
                }
                if(data.NewWheelsLiveOpsEventListResponse != null)
                {
                    for(int i = 0; i < data.NewWheelsLiveOpsEventListResponse.NewWheelsLiveOpsEventList.Count; i++)
                    {
                        events.Add(new GIGachaEvent(data.NewWheelsLiveOpsEventListResponse.NewWheelsLiveOpsEventList[i]));
                    }
                }
                if(data.CrateInjectionLiveOpsEventListResponse != null)
                {
                    for(int i = 0; i < data.CrateInjectionLiveOpsEventListResponse.CrateInjectionLiveOpsEventList.Count; i++)
                    {
                        events.Add(new GICrateInjectionEvent(data.CrateInjectionLiveOpsEventListResponse.CrateInjectionLiveOpsEventList[i]));
                    }
                }
                if(data.MerchandisingLiveOpsEventListResponse != null)
                {
                    for(int i = 0; i < data.MerchandisingLiveOpsEventListResponse.MerchandisingLiveOpsEventList.Count; i++)
                    {
                        var item = data.MerchandisingLiveOpsEventListResponse.MerchandisingLiveOpsEventList[i];
                        // Merchandising events have no subclass and are built from the entry's
                        // fields directly.
                        events.Add(new GILiveOpsEvent(item.Merchandising, item.Priority, item.Duration, item.Id, item.Name));
                    }
                }
                if(data.CampaignLiveOpsEventListResponse != null)
                {
                    for(int i = 0; i < data.CampaignLiveOpsEventListResponse.CampaignLiveOpsEventList.Count; i++)
                    {
                        events.Add(new GICampaignEvent(data.CampaignLiveOpsEventListResponse.CampaignLiveOpsEventList[i]));
                    }
                }
                if(data.CarouselBannerLiveOpsEventListResponse != null)
                {
                    for(int i = 0; i < data.CarouselBannerLiveOpsEventListResponse.CarouselBannerLiveOpsEventList.Count; i++)
                    {
                        events.Add(new GICarouselEvent(data.CarouselBannerLiveOpsEventListResponse.CarouselBannerLiveOpsEventList[i]));
                    }
                }
                if(data.SoloCrateFeatureListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.SoloCrateFeatureListResponse.SoloCrateFeatureList.Count; i++)
                    {
                        items.Add(new GISoloStarCrateUnlocker(data.SoloCrateFeatureListResponse.SoloCrateFeatureList[i]));
                    }

                    CacheValues(GameItemType.SoloStarCrateUnlocker, items);
                }
                if(data.AllianceCrateLiveOpsEventListResponse != null)
                {
                    // Reads the Crate bucket with the indexer, so alliance crate events arriving
                    // when no crate was ever cached throw KeyNotFoundException and fail the
                    // service through the catch below.
                    List<GIModel> source = _itemsByType[GameItemType.Crate];
                    for(int i = 0; i < data.AllianceCrateLiveOpsEventListResponse.AllianceCrateLiveOpsEventList.Count; i++)
                    {
                        events.Add(new GIAllianceEvent(source, data.AllianceCrateLiveOpsEventListResponse.AllianceCrateLiveOpsEventList[i]));
                    }
                }
                
                // When every event section is null or empty, the list is empty and CacheValues
                // adds nothing, so no LiveOpsEvent bucket is created on that run.
                CacheValues(GameItemType.LiveOpsEvent, events);
                
                if(data.AllianceFeatureListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.AllianceFeatureListResponse.AllianceFeatureList.Count; i++)
                    {
                        items.Add(new GIAllianceUnlocker(data.AllianceFeatureListResponse.AllianceFeatureList[i]));
                    }

                    CacheValues(GameItemType.AllianceUnlocker, items);
                }
                
                if(data.CreateAllianceRecipeListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.CreateAllianceRecipeListResponse.CreateAllianceRecipeList.Count; i++)
                    {
                        items.Add(new GIRecipeCreateAlliance(_rewardsDictionary, data.CreateAllianceRecipeListResponse.CreateAllianceRecipeList[i]));
                    }
                    CacheValues(GameItemType.RecipeCreateAlliance, items);
                }
                
                if(data.AllianceListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.AllianceListResponse.AllianceList.Count; i++)
                    {
                        items.Add(new GIAlliance(data.AllianceListResponse.AllianceList[i]));
                    }
                    CacheValues(GameItemType.Alliance, items);
                }
                
                if(data.AllianceConfigListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.AllianceConfigListResponse.AllianceConfigList.Count; i++)
                    {
                        items.Add(new GIAllianceConfig(data.AllianceConfigListResponse.AllianceConfigList[i]));
                    }
                    CacheValues(GameItemType.AllianceConfig, items);
                }
                
                if(data.NotificationContentListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.NotificationContentListResponse.NotificationContentList.Count; i++)
                    {
                        items.Add(new GINotificationContent(data.NotificationContentListResponse.NotificationContentList[i]));
                    }
                    CacheValues(GameItemType.NotificationContent, items);
                }
                
                if(data.LocalNotificationListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.LocalNotificationListResponse.LocalNotificationList.Count; i++)
                    {
                        items.Add(new GILocalNotification(data.LocalNotificationListResponse.LocalNotificationList[i]));
                    }
                    CacheValues(GameItemType.LocalNotification, items);
                }
                
                if(data.BattleModesListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.BattleModesListResponse.BattleModesList.Count; i++)
                    {
                        items.Add(new GIBattleMode(data.BattleModesListResponse.BattleModesList[i]));
                    }
                    CacheValues(GameItemType.BattleMode,items);
                }
                
                if(data.CampaignV2ListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.CampaignV2ListResponse.CampaignV2List.Count; i++)
                    {
                        items.Add(new GICampaign(data.CampaignV2ListResponse.CampaignV2List[i]));
                    }
                    CacheValues(GameItemType.Campaign,items);
                }
                
                if(data.ChapterListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.ChapterListResponse.ChapterList.Count; i++)
                    {
                        items.Add(new GIChapter(data.ChapterListResponse.ChapterList[i]));
                    }
                    CacheValues(GameItemType.Chapter, items);
                }
                
                if(data.ActListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.ActListResponse.ActList.Count; i++)
                    {
                        items.Add(new GIAct(data.ActListResponse.ActList[i]));
                    }
                    CacheValues(GameItemType.Act, items);
                }
                
                if(data.StageListResponse != null)
                {
                    List<GIModel> items = new List<GIModel>();
                    for(int i = 0; i < data.StageListResponse.StageList.Count; i++)
                    {
                        items.Add(new GIStage(data.StageListResponse.StageList[i]));
                    }
                    CacheValues(GameItemType.Stage, items);
                }
                // Set only after every block has run, so a Status of Ready means every section of
                // this response has been cached; it is written from this worker thread and read by
                // waiters on the main thread.
                Status = EStatus.Ready;
            }
            catch(Exception e)
            {
                // Any exception stops the rest of the conversion. The service fails, and the error
                // is reported on the main thread, as a failed ListModels request is.
                Debug.LogError(e);
                // Set before the notification is queued so that InvokeWhenCached stops waiting at
                // its next poll and skips its action.
                Status = EStatus.Error;
                EventProxy.InvokeInMainThread(() => NotifyCriticalError(ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.GameItem, EClientErrorType.UnexpectedError)));
            }
        }

        /// <summary>
        /// Merges items into the cache under _cacheLock. A new id is added to its type bucket, the
        /// Unknown bucket and the id map, and to the Building bucket as well for banks and houses.
        /// A known id keeps its original object everywhere and calls Copy on it with the incoming
        /// item, which is not stored. Items are never removed, so ids missing from a later response
        /// stay cached.
        /// </summary>
        private void CacheValues(GameItemType type, List<GIModel> items)
        {
            // A null or empty list returns before the lock, so no bucket is created for the type;
            // this is why indexer reads of Reward, Gacha and Crate elsewhere can fail.
            if(items == null || items.Count <= 0) return;
            
            lock(_cacheLock)
            {
                List<GIModel> result;
                List<GIModel> building = null;
                // The Unknown bucket exists from the constructor, so the indexer cannot miss here.
                List<GIModel> allItems = _itemsByType[GameItemType.Unknown];
                if(!_itemsByType.TryGetValue(type, out result))
                {
                    result = new List<GIModel>(items.Count);
                    _itemsByType.Add(type, result);
                }
                
                // Banks and houses also share one Building bucket: a new house goes into
                // BuildingHouse, Building and Unknown, three lists in all.
                if(type == GameItemType.BuildingBank || type == GameItemType.BuildingHouse)
                {
                    if(!_itemsByType.TryGetValue(GameItemType.Building, out building))
                    {
                        building = new List<GIModel>(items.Count);
                        _itemsByType.Add(GameItemType.Building, building);
                    }
                }
                
                for(int i = 0; i < items.Count; i++)
                {
                    GIModel item = items[i];
                    GIModel localCopy;
                    // Ids are matched across every type, so an incoming item whose id is already
                    // cached under another type updates that object and stays in its old type
                    // bucket. A duplicate id within one call behaves the same way: the first is
                    // added, the second is copied into it.
                    if(_itemsById.TryGetValue(item.Id, out localCopy))
                    {
                        localCopy.Copy(item);
                    }
                    else
                    {
                        result.Add(item);
                        allItems.Add(item);
                        _itemsById.Add(item.Id, item);
                        if(building != null) building.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the field's current dictionary. Each conversion run builds a new one, so a
        /// caller holding a reference from an earlier run keeps the old dictionary.
        /// </summary>
        public override Dictionary<string, GIReward> GetRewardDictionary() => _rewardsDictionary;

        private void GetTitles()
        {
            // The request is built with a null first argument and reports success and failure
            // through the two handlers below.
            ListGameTitles request = new ListGameTitles(null, OnListGameTitles, OnListGameTitlesError);
            PepePlatformFacade.Instance().MakeRequest<TListGameTitleResponse, ErrorResponse>(request, false);
        }

        /// <summary>
        /// Converts the title list into GIPlayerTitle items, passing each the localization service
        /// resolved once per response. A null or empty list caches nothing and creates no
        /// PlayerTitle bucket.
        /// </summary>
        private void OnListGameTitles(TListGameTitleResponse response)
        {
            LocalizationService localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
            if(!Branevia.Pepe.Common.Util.Collections.CollectionExtensions.IsNullOrEmpty(response.GameTitleList))
            {
                List<GIModel> items = new List<GIModel>();
                for(int i = 0; i < response.GameTitleList.Count; i++)
                {
                    var titleData = response.GameTitleList[i];
                    items.Add(new GIPlayerTitle(titleData, localizationService));
                }
                CacheValues(GameItemType.PlayerTitle, items);
            }
        }

        private void OnListGameTitlesError(ErrorResponse response)
        {
            // Title failures are reported under the PlayerProfile error group, not GameItem, even
            // though the titles are cached here.
            NotifyCriticalError(ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.PlayerProfile, response));
        }

        /// <summary>
        /// Adds an item built on the client to the bucket named by its own Type. If its id is
        /// already cached, the existing object is updated through Copy instead, and the passed item
        /// is not stored.
        /// </summary>
        public override void AddClientSideGameItem(GIModel item)
        {
            // The shared list is cleared first so CacheValues sees exactly this one item and
            // nothing from an earlier call.
            _singleItemList.Clear();
            _singleItemList.Add(item);
            CacheValues(item.Type, _singleItemList);
        }
    }
}
