using System;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;

namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    /// <summary>
    /// A model the server keeps for the player: its own id, the id of the game item it is an
    /// instance of, and its type.
    /// </summary>
    [Serializable]
    public class PlayerModel
    {
        public string PlayerItemId;
        public string ItemId;
        public EPlayerItemType Type;

        /// <summary>
        /// Takes the values of a newer copy of the same model; a null source changes nothing.
        /// </summary>
        public virtual void Copy(PlayerModel src)
        {
            if (src == null)
            {
                return;
            }

            PlayerItemId = src.PlayerItemId;
            ItemId = src.ItemId;
            Type = src.Type;
        }

        public override string ToString()
        {
            return string.Format("[PlayerModel: PlayerItemId={0}, ItemId={1}, Type={2}]", PlayerItemId, ItemId, Type);
        }
    }
}
