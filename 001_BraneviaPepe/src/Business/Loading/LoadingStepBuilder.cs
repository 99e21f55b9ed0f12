/*
 * Assembles the loading tree that a LoadingManager runs. The constructor gathers each dependency
 * once: some are new default implementations, others are resolved from the service factory. It
 * also registers the UI manager and the builder's own message router as singletons. Build wires
 * new step objects into nested serial and parallel composites that all share that router, so every
 * step's started and finished messages go through it. Each Build call creates fresh steps, and
 * CheckInitialContent subscribes to events in its constructor, so building has effects before the
 * tree runs.
 */
using Branevia.Pepe.Business.Gameplay.Prank.Data;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Business.Loading.Steps;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Business.Manager;
using Branevia.Pepe.Common.AssetFileSystem;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Decoupling;
using Branevia.Pepe.Common.FileManagement;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.UI.Base;
using Frictionless;
using JetBrains.Annotations;

namespace Branevia.Pepe.Business.Loading
{
    public class LoadingStepBuilder
    {
        private readonly IEventProxy _eventProxy;
        private readonly IPepeSceneManager _pepeSceneManager;
        private readonly IAssetBundleManager _assetBundleManager;
        private readonly IAssetBundleLoadFacade _assetBundleLoadFacade;
        private readonly ITime _time;
        private readonly IMessageRouter _messageRouter;
        private readonly ILoadingPrankDataProvider _loadingPrankDataProviderFactory;
        private readonly IRegionSetup _regionSetup;
        private readonly IClientServices _clientServices;
        private readonly ITutorialFacade _tutorialFacade;
        private readonly IPepeStateManager _pepeStateManager;
        private readonly IConnectionStatus _connectionStatus;
        private readonly IPepeStaticContentManager _pepeStaticContentManager;
        private readonly IAdvertisementManager _advertisementManager;
        private readonly IHomeScreenAssetPreloader _homeScreenAssetPreloader;
        private readonly InventoryFacade _inventoryFacade;
        private readonly GameItemFacade _gameItemFacade;
        private readonly GlobalTimeFacade _globalTimeFacade;
        private readonly LocalizationService _localizationService;
        private readonly MobileFacade _mobileFacade;
        private readonly AssetFacade _assetFacade;

        /// <summary>
        /// Interface-typed fields get either a new default implementation owned by this builder or
        /// an instance resolved from the service factory by concrete type; the static content
        /// manager comes from its static Instance.
        /// </summary>
        public LoadingStepBuilder()
        {
            var sf = ServiceFactory.Instance;

            _eventProxy = new DefaultEventProxy();
            _pepeSceneManager = sf.Resolve<PepeSceneManager>();
            _assetBundleManager = new DefaultAssetBundleManager();
            _assetBundleLoadFacade = new DefaultAssetBundleLoadFacade();
            _time = new DefaultTime();
            _messageRouter = new DefaultMessageRouter();
            _loadingPrankDataProviderFactory = new DefaultPrankDataProviderFactory();
            _regionSetup = new DefaultRegionSetup();
            _clientServices = sf.Resolve<ClientServices>();
            _tutorialFacade = new DefaultTutorialFacade();
            _pepeStateManager = sf.Resolve<PepeStateManager>();
            _connectionStatus = sf.Resolve<ConnectionStatus>();
            _pepeStaticContentManager = PepeStaticContentManager.Instance;
            _inventoryFacade = sf.Resolve<InventoryFacade>();
            _advertisementManager = new DefaultAdvertisementManager();
            _homeScreenAssetPreloader = sf.Resolve<HomeScreenAssetPreloader>();
            _gameItemFacade = sf.Resolve<GameItemFacade>();
            _assetFacade = sf.Resolve<AssetFacade>();
            _globalTimeFacade = sf.Resolve<GlobalTimeFacade>();
            _localizationService = sf.Resolve<LocalizationService>();
            _mobileFacade = sf.Resolve<MobileFacade>();

            // Registering the router exposes the same instance the steps raise messages on to any
            // code that resolves IMessageRouter from the service factory.
            sf.RegisterSingleton<UIManager>(UIManager.Instance);
            sf.RegisterSingleton<IMessageRouter>(_messageRouter);
        }

        /// <summary>
        /// Each ParallelStepComposite below starts its children together and ends only when all
        /// have ended, so the following stage of the root never starts early.
        /// </summary>
        public ILoadingStep Build()
        {
            // Serial, with one child; it only wraps LoadAccount so it can
            // run beside the bundle setup.
            var loadAccountSequence = new SerialStepComposite(
                _messageRouter,
                new LoadAccount(
                    _messageRouter,
                    new FibonacciBackoff(),
                    new ConnectionFailureManager(_messageRouter),
                    _time
                    )
                );

                // Runs in order: wait for the bundle manager, check and download the initial
                // content, then initialize the asset loader.
                var assetBundleSetup = new SerialStepComposite(_messageRouter,
                new InitializeAssetBundleManager(_messageRouter, _assetBundleManager),
                new Steps.CheckInitialContent(_messageRouter, _assetBundleManager),
                new InitializeAssetBundleLoader(_messageRouter, _assetBundleLoadFacade));
                
                // Runs one step at a time. The order is regions, client services (which also
                // starts preloading scene_ui), inventory, notification badges, advertisements,
                // then scene preloading. The inventory and badge steps also receive the service
                // factory itself.
                var servicesSetup = new SerialStepComposite(_messageRouter,
                new InitializeRegions(_messageRouter, _regionSetup),
                new InitializeClientServices(_messageRouter, _pepeSceneManager, _clientServices),
                new InitializeInventoryFacade(
                    _messageRouter,
                    _inventoryFacade,
                    _clientServices,
                    _gameItemFacade,
                    _assetFacade,
                    _globalTimeFacade,
                    _localizationService,
                    _mobileFacade,
                    ServiceFactory.Instance
                ),
                new InitializeNotificationBadgeManager(_messageRouter, _gameItemFacade, _inventoryFacade, ServiceFactory.Instance),
                new InitializeAdvertisementManager(_messageRouter, _advertisementManager),
                new PreloadScenes(_messageRouter, _pepeSceneManager,  _tutorialFacade, _homeScreenAssetPreloader, _pepeStateManager ))
                ;

            // The connection check, age check, static content and localization steps run serially.
            // Next, the account load runs beside the bundle setup, and only once both are done
            // does the services chain run beside the prank data provider setup. For example, if
            // the account load takes 2 s and the bundle setup 5 s, the services stage begins after
            // about 5 s.
            var rootSequence = new SerialStepComposite(_messageRouter,
                new CheckInternetConnection(_messageRouter, _connectionStatus),
                new CheckPlayerAge(_messageRouter, ServiceFactory.Instance.Resolve<AgeSelectionFacade>()),
                new InitializeStaticContent(_messageRouter, _pepeStaticContentManager),
                new UpdateStaticContent(_messageRouter, _pepeStaticContentManager),
                new InitializeLocalization(_messageRouter),
                new ParallelStepComposite(_messageRouter,
                    _eventProxy,
                    loadAccountSequence,
                    assetBundleSetup),
                new ParallelStepComposite(_messageRouter,
                    _eventProxy,
                    servicesSetup,
                    new InitializePrankDataProviderFactory(_messageRouter, _loadingPrankDataProviderFactory)));

            return rootSequence;
        }
    }
}
