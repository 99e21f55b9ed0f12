/*
 * Builds the gameplay facades that depend on the inventory and registers each one as a singleton
 * in the service factory, as one coroutine step of the loading sequence. The inventory facade is
 * initialized first because the resource search, character and building facades receive it. Each
 * later facade is constructed from ones created earlier in the same method, so the construction
 * order follows their dependencies: store link, resource search, battle mode, matchmaking,
 * character, building, info button, reward popup, character task system and reward injection.
 * Yielding null between most steps spreads the work over several frames.
 */
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.StoreLink;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.CharacterTasks;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;
using Branevia.Pepe.Core.PepePlatform.Services.BattleMode;
using Branevia.Pepe.Core.PepePlatform.Services.Matchmaking.V1;
using Branevia.Pepe.Core.PepePlatform.Services.ResourceSearch;
using Frictionless;
using System.Collections;
using Branevia.Pepe.Business.Gameplay.CharacterTasks;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;

namespace Branevia.Pepe.Business.Loading
{
    /// <summary>
    /// This class initializes all InventoryFacades.
    /// For rework some InventoryFacades are initialized separately (but still needs to run before a scene is spawned)
    /// </summary>
    public class InitializeInventoryFacade : BaseLoadingStep
    {
        /// <summary>
        /// Injected services handed to the facades built in StartStep; the coroutine only reads
        /// them.
        /// </summary>
        private readonly InventoryFacade _inventoryFacade;
        private readonly IClientServices _clientServices;
        private readonly GameItemFacade _gameItemFacade;
        private readonly AssetFacade _assetFacade;
        private readonly GlobalTimeFacade _globalTimeFacade;
        private readonly LocalizationService _localizationService;
        private readonly MobileFacade _mobileFacade;
        private readonly ServiceFactory _serviceFactory;

        public InitializeInventoryFacade(IMessageRouter messageRouter, InventoryFacade inventoryFacade,
            IClientServices clientServices, GameItemFacade gameItemFacade, AssetFacade assetFacade, GlobalTimeFacade globalTimeFacade, LocalizationService localizationService, MobileFacade mobileFacade, ServiceFactory serviceFactory) : base(messageRouter)
        {
            _inventoryFacade = inventoryFacade;
            _clientServices = clientServices;
            _gameItemFacade = gameItemFacade;
            _assetFacade = assetFacade;
            _globalTimeFacade = globalTimeFacade;
            _localizationService = localizationService;
            _mobileFacade = mobileFacade;
            _serviceFactory = serviceFactory;
        }

        protected override IEnumerator StartStep()
        {
            // Must come before the facades below, which are given this inventory facade.
            _inventoryFacade.Initialize();
            yield return null;

            // The store link manager is resolved from the global ServiceFactory.Instance, while
            // the new facade is registered through the injected factory.
            var storeLinkFacade = new StoreLinkFacade(ServiceFactory.Instance.Resolve<StoreLinkManager>());
            // Registering makes the facade resolvable by later loading steps and by code that runs
            // once the scene is spawned.
            _serviceFactory.RegisterSingleton(storeLinkFacade);
            yield return null;

            // Needs the store link facade created just above.
            var resourceSearchFacade = new ResourceSearchFacade(_clientServices.Get<Core.PepePlatform.Services.ResourceSearch.IResourceSearch>(), _inventoryFacade, storeLinkFacade);
            _serviceFactory.RegisterSingleton(resourceSearchFacade);
            yield return null;

            var battleModeFacade = new BattleModeFacade(_clientServices.Get<BaseBattleModeService>());
            _serviceFactory.RegisterSingleton(battleModeFacade);
            yield return null;

            // Takes the battle mode facade built one step earlier.
            var matchMakingFacade = new MatchMakingFacade(_clientServices.Get<BaseMatchmakingService>(), _gameItemFacade, _globalTimeFacade, battleModeFacade);
            _serviceFactory.RegisterSingleton(matchMakingFacade);
            yield return null;

            // Depends on resource search and store link, so it can only be built after both are
            // registered.
            var characterFacade = new CharacterFacade(_gameItemFacade, resourceSearchFacade, _inventoryFacade, storeLinkFacade, _assetFacade, _localizationService);
            _serviceFactory.RegisterSingleton(characterFacade);
            yield return null;

            // Receives the character facade, hence its place after it.
            var buildingFacade = new BuildingFacade(_inventoryFacade, _gameItemFacade, characterFacade);
            _serviceFactory.RegisterSingleton(buildingFacade);
            yield return null;

            var infoButtonFacade = new InfoButtonFacade(_messageRouter, _clientServices);
            _serviceFactory.RegisterSingleton(infoButtonFacade);
            yield return null;

            var rewardPopupFacade = new RewardPopupFacade(characterFacade, _gameItemFacade, _assetFacade, _localizationService);
            // No yield follows, so the reward popup and the character task system are created in
            // the same frame.
            _serviceFactory.RegisterSingleton(rewardPopupFacade);


            // note: requires to initialize above services
            var characterTaskSystem = new CharacterTaskSystem(_clientServices.Get<CharacterTaskService>(),
                _inventoryFacade, _gameItemFacade, _globalTimeFacade, characterFacade, buildingFacade, infoButtonFacade, _mobileFacade, _localizationService, _messageRouter);
            // The task system takes the character, building and info button facades built above.
            _serviceFactory.RegisterSingleton(characterTaskSystem);
            yield return null;

            // note: requires to initialize above services
            var rewardInjection = new RewardInjection(_gameItemFacade, ServiceFactory.Instance.Resolve<EventLeaderboardFacade>());
            // Resolves the event leaderboard facade globally, so it must already be registered
            // when this step reaches its last line.
            _serviceFactory.RegisterSingleton(rewardInjection);
        }
    }
}
