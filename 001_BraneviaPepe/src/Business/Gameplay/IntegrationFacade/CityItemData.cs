/*
 * Pairs a game item with the player's inventory item for it, which is fetched lazily through
 * InventoryFacade on the first read of PlayerItem.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;

namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade
{
    public class CityItemData
    {
        public GIModel GameItem;

        private PlayerItem _playerItem;

        public CityItemData()
        {
        }

        public PlayerItem PlayerItem
        {
            get
            {
                // GameItem must be set before the first read. A null result is looked up again on
                // the next read.
                if (_playerItem == null)
                {
                    var inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
                    _playerItem = inventoryFacade.GetItem(GameItem.Id);
                }
                return _playerItem;
            }
        }

    }
}
