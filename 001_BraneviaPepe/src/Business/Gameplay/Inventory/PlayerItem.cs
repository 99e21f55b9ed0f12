using System;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;

namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    /// <summary>
    /// An item of the player's inventory: a model with a quantity and the client's own data.
    /// </summary>
    [Serializable]
    public class PlayerItem : PlayerModel
    {
        public int Quantity;
        public string ClientData;

        /// <summary>
        /// Made by the tutorial on the client, not received from the server.
        /// </summary>
        public bool IsTutorialItem;

        [NonSerialized]
        private GIModel _gameItem;

        /// <summary>
        /// The game item (template) this item is an instance of, looked up by ItemId once and kept.
        /// </summary>
        public T GetGameItem<T>() where T : GIModel
        {
            if (ItemId == null)
            {
                return null;
            }

            if (_gameItem == null || _gameItem.Id != ItemId)
            {
                _gameItem = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById<GIModel>(ItemId);
            }

            return _gameItem as T;
        }

        public override void Copy(PlayerModel src)
        {
            base.Copy(src);
            var item = src as PlayerItem;
            if (item == null)
            {
                return;
            }

            Quantity = item.Quantity;
            ClientData = item.ClientData;
            IsTutorialItem = item.IsTutorialItem;
        }

        public override string ToString()
        {
            return string.Format("[PlayerItem: Quantity={0}, ClientData={1}, Base={2}]", Quantity, ClientData, base.ToString());
        }
    }
}
