/*
 * Holds one instance per service type for the game's online client sub-services and brings them up
 * in a fixed sequence. PreInit resumes the platform facade and registers the transport error
 * handlers. Initialize does nothing until PreInit has run; it then starts InitRoutine as a
 * coroutine and hooks AnalyticsUpdate to the per-frame update. InitRoutine registers every
 * service, waits until each reports Ready, switches the request queue to Queued and sets
 * Initialized, then calls AfterInitialize on each service one frame apart. Callers look services
 * up with Get<T> by the type they were registered under, and Dispose disposes every registered
 * service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Common.AssetFileSystem;
using Branevia.Pepe.Core.PepePlatform.CharacterTasks;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ErrorHandlers;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Revenge;
using Branevia.Pepe.Core.PepePlatform.Services.Advertisement;
using Branevia.Pepe.Core.PepePlatform.Services.Alliance;
using Branevia.Pepe.Core.PepePlatform.Services.BattleLog;
using Branevia.Pepe.Core.PepePlatform.Services.BattleMode;
using Branevia.Pepe.Core.PepePlatform.Services.Chat;
using Branevia.Pepe.Core.PepePlatform.Services.ChatMessageStorage;
using Branevia.Pepe.Core.PepePlatform.Services.CrateDelivery;
using Branevia.Pepe.Core.PepePlatform.Services.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.Gacha;
using Branevia.Pepe.Core.PepePlatform.Services.GenericInfoButton;
using Branevia.Pepe.Core.PepePlatform.Services.GlobalTime;
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;
using Branevia.Pepe.Core.PepePlatform.Services.HomeScreen;
using Branevia.Pepe.Core.PepePlatform.Services.Inbox;
using Branevia.Pepe.Core.PepePlatform.Services.Inventory;
using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;
using Branevia.Pepe.Core.PepePlatform.Services.Leanplum;
using Branevia.Pepe.Core.PepePlatform.Services.Matchmaking.V1;
using Branevia.Pepe.Core.PepePlatform.Services.PeriodicReward;
using Branevia.Pepe.Core.PepePlatform.Services.PlayerProfile;
using Branevia.Pepe.Core.PepePlatform.Services.ResourceSearch;
using Branevia.Pepe.Core.PepePlatform.Services.Revenge;
using Branevia.Pepe.Core.PepePlatform.Services.SoloStarCrate;
using Branevia.Pepe.Core.PepePlatform.Services.Store;
using Branevia.Pepe.Core.PepePlatform.Services.Tutorial;
using Branevia.Util;
using Frictionless;
using Pepe.Client.Services;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Handler;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Transport.error;
using Cymetec;
using Thrift;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform
{
    public class ClientServices: IDisposable, IClientServices
    {
        /// <summary>
        /// Keyed by the T given to RegisterService, not by the instance's runtime type, so Get must
        /// ask with the same type: Get&lt;IGlobalTime&gt;() finds the GlobalTimeOnline instance,
        /// but Get&lt;GlobalTimeOnline&gt;() does not. The enumeration order of this map drives
        /// both the Ready wait and the AfterInitialize pass.
        /// </summary>
        private readonly Dictionary<Type, IClientSubService> _cacheServices = new Dictionary<Type, IClientSubService>();
        private readonly IErrorNotifier                      _errorNotifier;
        /// <summary>
        /// Set by PreInit; until it is true, Initialize returns without doing anything.
        /// </summary>
        private          bool                                _preInit;
        /// <summary>
        /// _servicesRegistered keeps AnalyticsUpdate idle until InitRoutine has seen every service
        /// Ready; _analyticsInitialized makes AnalyticsUpdate report its result only once.
        /// </summary>
        private          bool                                _servicesRegistered;
        private          bool                                _analyticsInitialized;

        public ClientServices()
        {
            Initialized    = false;
            _errorNotifier = new ServiceErrorNotifier();
        }

        public bool Initialized { get; private set; }

        /// <summary>
        /// Forwards the error to the notifier; the calling sub-service is not used.
        /// </summary>
        public void CriticalError(IClientSubService pCaller, Errors.ServiceErrors.BaseServiceError error)
        {
            _errorNotifier.NotifyServiceError(error);
        }

        public void PreInit()
        {
            PepePlatformFacade.Instance().Resume();
            // Resume runs on every PreInit call, but the static flag in RegisterErrorHandlers
            // means the handlers are added only once.
            RegisterErrorHandlers();

            _preInit = true;
        }

        public void Initialize()
        {
            // Returns early if PreInit has not run yet or if start-up has already completed.
            if (!_preInit || Initialized)
            {
                return;
            }

            AnalyticsManager.Instance.SetupClientServicesInitialization();
            // From here AnalyticsUpdate runs every frame, but it returns early until InitRoutine
            // sets _servicesRegistered.
            EventProxy.OnUpdate.AddListener(AnalyticsUpdate);
            EventProxy.StartCoroutine(InitRoutine());
        }

        private IEnumerator InitRoutine()
        {
            // Asset bundle downloads stay paused for the whole start-up and are only resumed at
            // the end of this routine, subject to the disclosure-popup check.
            AssetBundleDownloadQueue.Instance.PauseDownloads();
            RegisterService<IGlobalTime>(new GlobalTimeOnline(this));
            RegisterService<BaseGameItemService>(new GameItemServiceOnline(this));

            // Inventory is registered and waited on first, so the remaining services are
            // constructed and initialized only after inventory reports Ready.
            var inventory = new Services.Inventory.PlayerInventory(this);
            RegisterService<IPlayerInventory>(inventory);
            while (inventory.Status < EStatus.Ready)
            {
                yield return null;
            }

            RegisterService<BaseEventLeaderboardService>(new EventLeaderboardServiceOnline(this));
            RegisterService<BaseBattleModeService>(new BattleModeServiceOnline(this));
            RegisterService<IStoreService>(new StoreServiceOnline(this));
            RegisterService<Services.ResourceSearch.IResourceSearch>(new Services.ResourceSearch.ResourceSearchLocal(this));
            RegisterService<ITutorialService>(new TutorialServiceOnline(this));
            RegisterService<IBattleLog>(new BattleLogOnline(this));
            RegisterService<IAllianceService>(new AllianceServiceOnline(this));
            RegisterService<IGacha>(new GachaService(this));
            RegisterService<IMobileStoreService>(new MobileStoreServiceOnline(this));
            RegisterService<BaseLeaderboardService>(new LeaderboardServiceOnline(this));
            RegisterService<BaseInboxService>(new InboxServiceOnline(this));
            RegisterService<BaseChatMessageStorageService>(new ChatMessageStorageService(this));
            RegisterService<BaseChatService>(new ChatServiceOnline(this));
            RegisterService<IDailyGoalsService>(new DailyGoalsServiceOnline(this));
            RegisterService<IGoals>(new GoalsOnline(this));
            RegisterService<BaseCrateDeliveryService>(new CrateDeliveryServiceOnline(this));
            RegisterService<CharacterTaskService>(new CharacterTaskService(this));
            RegisterService<Mission.IMissionService>(new Mission.OnlineMissionService(this));
            RegisterService<BaseMatchmakingService>(new MatchmakingServiceOnline(this));
            RegisterService<IRevengeService>(new Services.Revenge.RevengeServiceOnline(this));
            RegisterService<IPeriodicReward>(new PeriodicRewardOnline(this));
            RegisterService<BaseRewardInfoService>(new RewardInfoServiceOnline(this));
            RegisterService<IQuestService>(new QuestServiceOnline(this));
            RegisterService<BaseEventQuestService>(new EventQuestServiceOnline(this));
            RegisterService<BaseAdvertisementService>(new AdvertisementServiceOnline(this));
            RegisterService<BaseHomeScreenService>(new HomeScreenServiceOnline(this));
            RegisterService<ISoloStarCrateService>(new SoloStarCrateServiceOnline(this));
            RegisterService<BasePlayerProfileService>(new PlayerProfileServiceOnline(this));
            RegisterService<Account.Services.IOnlineAccountService>(new Services.Account.Services.OnlineAccountService(this));
            RegisterService<Account.Services.IFBServiceProvider>(new Account.Services.OnlineFBServiceProvider(this));

            // This waits for each service in dictionary order. A service whose status stays before
            // Ready stalls start-up forever, and Initialized is then never set.
            Dictionary<Type, IClientSubService>.Enumerator it = _cacheServices.GetEnumerator();

            while (it.MoveNext())
            {
                while (it.Current.Value.Status < EStatus.Ready)
                {
                    yield return null;
                }
            }

            it.Dispose();

            // Queued mode is set only after all services are Ready; ChangeRequestQueueMode may
            // switch it later, when the basic tutorial finishes.
            PepePlatformFacade.Instance().RequestQueueMode = ERequestQueueMode.Queued;
            MessageRouter.AddListener<TutorialFinishedMessage>(ChangeRequestQueueMode);

            _servicesRegistered = true;
            AnalyticsManager.Instance.TrackClientServicesInitializationParallel(true);
            // Initialized becomes true before AfterInitialize has run on any service, so code that
            // polls it can see services whose post-init step has not happened yet.
            Initialized = true;

            //Wait one more frame before finalizing services initializations
            yield return null;

            Dictionary<Type, IClientSubService>.Enumerator itFinzalize = _cacheServices.GetEnumerator();

            // AfterInitialize is called on one service per frame, in the same dictionary order, so
            // the work spreads over as many frames as there are services.
            while (itFinzalize.MoveNext())
            {
                itFinzalize.Current.Value.AfterInitialize();

                yield return null;
            }

            itFinzalize.Dispose();

            // Downloads resume if the manager asks for it or if no download disclosure popup needs
            // to be shown; otherwise they stay paused here.
            if (AssetBundleManager.Instance.ShouldResumeDownload() || !AssetBundleManager.Instance.ShouldDisplayDownloadDisclosurePopup())
            {
                AssetBundleDownloadQueue.Instance.ResumeDownloads();
            }
        }

        /// <summary>
        /// Initialize is called on the new instance before it is stored. Registering the same T
        /// again replaces the earlier entry, and the old instance is dropped from the map.
        /// </summary>
        public void RegisterService<T>(IClientSubService objInstance) where T : IClientSubService
        {
            IClientSubService oldinstance;
            Type              type = typeof(T);

            objInstance.Initialize();

            if (!_cacheServices.TryGetValue(type, out oldinstance))
            {
                _cacheServices.Add(type, objInstance);
            }
            else
            {
                _cacheServices[type] = objInstance;
            }
        }

        public T Get<T>() where T : IClientSubService
        {
            return Get<T>(false);
        }

        /// <summary>
        /// When nothing is registered under T, this returns the default of T, which is null for the
        /// service types used here, and logs an error unless quiet is true.
        /// </summary>
        public T Get<T>(bool quiet) where T : IClientSubService
        {
            IClientSubService subService;
            Type              type = typeof(T);
            if (!_cacheServices.TryGetValue(type, out subService) && !quiet)
            {
                Debug.LogError("ClientServices: Type not found:" + type);
            }

            return (T)subService;
        }

        //Means that we are sure that all services have acquire his initial dependencies
        //order base on EStatus
        public void AnalyticsUpdate()
        {
            if (!_servicesRegistered || _analyticsInitialized)
            {
                return;
            }

            // Only these thirteen services are polled each frame for AnalyticsInitComplete. The
            // success check below, however, reads every registered service.
            if (!Get<IGlobalTime>().AnalyticsInitComplete ||
                !Get<IGacha>().AnalyticsInitComplete ||
                !Get<CharacterTaskService>().AnalyticsInitComplete ||
                !Get<IRevengeService>().AnalyticsInitComplete ||
                !Get<Services.ResourceSearch.IResourceSearch>().AnalyticsInitComplete ||
                !Get<IStoreService>().AnalyticsInitComplete ||
                !Get<IDailyGoalsService>().AnalyticsInitComplete ||
                !Get<IPeriodicReward>().AnalyticsInitComplete ||
                !Get<BaseCrateDeliveryService>().AnalyticsInitComplete ||
                !Get<IBattleLog>().AnalyticsInitComplete ||
                !Get<BaseChatMessageStorageService>().AnalyticsInitComplete ||
                !Get<BaseChatService>().AnalyticsInitComplete ||
                !Get<ITutorialService>().AnalyticsInitComplete)
            {
                return;
            }

            // Check all subservices
            bool success = true;

            // A single service with AnalyticsInitSuccess false marks the whole start-up as failed.
            foreach (IClientSubService subService in _cacheServices.Values)
            {
                if (!subService.AnalyticsInitSuccess)
                {
                    success = false;
                    break;
                }
            }

            AnalyticsManager.Instance.TrackClientServicesInitializationParallel(success);
            _analyticsInitialized = true;
        }

        public void Dispose()
        {
            // The loop disposes from a copied list of the entries, so it does not enumerate the
            // dictionary itself.
            var services = _cacheServices.ToList();

            foreach (var service in services)
            {
                service.Value.Dispose();
            }

            EventProxy.OnUpdate.RemoveListener(AnalyticsUpdate);
        }

        private void RegisterErrorHandlers()
        {
            // _hasErrorHandlers is static, so the four handlers are added to the facade once per
            // process, even if several ClientServices instances call PreInit.
            if (!_hasErrorHandlers)
            {
                _hasErrorHandlers = true;
                PepePlatformFacade.Instance().RegisterErrorHandler(new DataModelErrorHandler());
                PepePlatformFacade.Instance().RegisterErrorHandler(new TokenTimeoutHandler());
                PepePlatformFacade.Instance().RegisterErrorHandler(new NetworkErrorHandler());
                PepePlatformFacade.Instance().RegisterErrorHandler(new RequestTimeoutErrorHandler());
            }
        }

        private static void ChangeRequestQueueMode(TutorialFinishedMessage tutorialFinishedMessage)
        {
            // Only the Basics tutorial step, and only while Leanplum is active, can change the
            // mode. The remote ENABLE_REQUEST_QUEUE variable picks Queued when true and Concurrent
            // when false.
            if (tutorialFinishedMessage.StepType == ETutorialStepType.Basics && CymetecPlatform.Instance.IsLeanplumActive)
            {
                bool isEnableRequestQueue = (bool)LeanplumService.Instance.GetVariable("ENABLE_REQUEST_QUEUE");
                PepePlatformFacade.Instance().RequestQueueMode = isEnableRequestQueue
                                                                     ? ERequestQueueMode.Queued
                                                                     : ERequestQueueMode.Concurrent;
            }
        }
        private static bool _hasErrorHandlers = false;
    }
}
