/*
 * Loading step that resolves five facades and the character task system from the ServiceFactory.
 * It hands them, together with the game item and inventory facades given at construction, to the
 * static NotificationBadgeManager.Initialize. The step does all its work on the first MoveNext and
 * then ends without yielding a value.
 */
using System.Collections;
using Frictionless;
using Branevia.Pepe.Business.Gameplay.CharacterTasks;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.Inbox;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;

namespace Branevia.Pepe.Business.Loading
{
    public class InitializeNotificationBadgeManager : BaseLoadingStep
    {
        private readonly GameItemFacade _gameItemFacade;
        private readonly InventoryFacade _inventoryFacade;
        private readonly ServiceFactory _serviceFactory;

        public InitializeNotificationBadgeManager(IMessageRouter messageRouter, GameItemFacade gameItemFacade, InventoryFacade inventoryFacade, ServiceFactory serviceFactory) : base(messageRouter)
        {
            _gameItemFacade = gameItemFacade;
            _inventoryFacade = inventoryFacade;
            _serviceFactory = serviceFactory;
        }

        /// <summary>
        /// The six services are resolved when the step starts rather than at construction, so they
        /// only need to be registered with the factory by then.
        /// </summary>
        protected override IEnumerator StartStep()
        {
            var bankFacade = _serviceFactory.Resolve<BankFacade>();
            var characterTaskSystem = _serviceFactory.Resolve<CharacterTaskSystem>();
            var buildingFacade = _serviceFactory.Resolve<BuildingFacade>();
            var characterFacade = _serviceFactory.Resolve<CharacterFacade>();
            var dailyGoalsAndQuestsFacade = _serviceFactory.Resolve<DailyGoalsAndQuestsFacade>();
            var inboxFacade = _serviceFactory.Resolve<InboxFacade>();

            NotificationBadgeManager.Initialize(characterTaskSystem, buildingFacade, _gameItemFacade, characterFacade, dailyGoalsAndQuestsFacade, _inventoryFacade, bankFacade, inboxFacade);
            yield break;
        }
    }
}
