/*
 * Shows a player's inventory item as a game-item icon. SetData looks up the item's definition by
 * id for the base icon, and OnShow adds a quantity label.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Frictionless;

namespace Branevia.Pepe.Business.UI
{
    public class PlayerItemViewModel : GIModelIconViewModel
    {

        protected PlayerItem _playerItem;

        public override void SetData(object data)
        {
            _playerItem = data as PlayerItem;
            base.SetData(ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(_playerItem.ItemId,GameItemType.Unknown));
        }

        public override void OnShow()
        {
            base.OnShow();

            if(_playerItem == null)
            {
                return;
            }

            // The quantity text is set only for stacks above one; a quantity of 1 leaves Text as
            // it is.
            if(_playerItem.Quantity > 1)
            {
                Text.Value = _playerItem.Quantity.ToString();
            }            
        }
    }
}
