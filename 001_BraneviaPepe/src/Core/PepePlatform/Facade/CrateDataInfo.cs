using System;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;
using Frictionless;

namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    /// <summary>
    /// A crate of the player with what the screens show of it: its game item, the time left until
    /// it opens and the gems that open it now; and opening it, when ready or for gems.
    /// </summary>
    public class CrateDataInfo
    {
        protected readonly CrateFacade _crateFacade;

        public CrateDataInfo(PlayerItemCrate crate)
        {
            PlayerItemCrate = crate;
            GameItem = crate.GameItem ?? crate.GetGameItem<GICrate>();
            _crateFacade = ServiceFactory.Instance.Resolve<CrateFacade>();
        }

        public PlayerItemCrate PlayerItemCrate { get; private set; }

        public GICrate GameItem { get; private set; }

        /// <summary>
        /// The crate's game item id.
        /// </summary>
        public string Id
        {
            get { return GameItem != null ? GameItem.Id : PlayerItemCrate.ItemId; }
        }

        public string Name
        {
            get { return GameItem != null ? GameItem.Name : PlayerItemCrate.ItemId; }
        }

        public string PlayerItemId
        {
            get { return PlayerItemCrate.PlayerItemId; }
        }

        /// <summary>
        /// The player crate id, by which the server knows this crate.
        /// </summary>
        public string PlayerId
        {
            get { return PlayerItemCrate.PlayerItemId; }
        }

        /// <summary>
        /// How long the crate takes to open once its timer starts.
        /// </summary>
        public long OriginalTimeToOpenMillis
        {
            get { return GameItem != null ? GameItem.TimeToOpenMillis : 0; }
        }

        /// <summary>
        /// Milliseconds left until the crate can be opened: the whole opening time while its timer
        /// has not started, 0 once it is ready; never more than the whole opening time (the
        /// server's clock as the client reads it may lag the time the timer started).
        /// </summary>
        private long RemainingMillis
        {
            get
            {
                if (PlayerItemCrate.ReadyAtMillis <= 0)
                {
                    return OriginalTimeToOpenMillis;
                }

                return Math.Min(OriginalTimeToOpenMillis, Math.Max(0, PlayerItemCrate.GetTimeToOpen()));
            }
        }

        public virtual int TimeToOpenInSeconds
        {
            get { return (int) Math.Ceiling(RemainingMillis / 1000.0); }
        }

        /// <summary>
        /// Gems that open the crate now: the instant-open price for each started opening time left.
        /// </summary>
        public virtual int CostToOpen
        {
            get
            {
                long total = OriginalTimeToOpenMillis;
                if (total <= 0)
                {
                    return _crateFacade.GetCrateCostToOpen(Id);
                }

                return (int) Math.Ceiling((double) RemainingMillis / total) * _crateFacade.GetCrateCostToOpen(Id);
            }
        }

        /// <summary>
        /// Opens the crate: instantly for gems, or by its timer once it is ready. Returns false when
        /// it cannot be opened that way now.
        /// </summary>
        public virtual bool OpenCrate(bool instantOpen)
        {
            var gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
            int hash = Id.GetHashCode();
            GIRecipe recipe;
            if (instantOpen && TimeToOpenInSeconds > 0)
            {
                var inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
                if (inventory.GetItemQuantity(inventory.Currency.GemId) < CostToOpen)
                {
                    return false;
                }

                recipe = gameItemFacade.GetGameItemsByType<GIRecipeInstantOpenCrate>().FirstOrDefault(r => r.ApplicableToHash.Contains(hash));
            }
            else if (TimeToOpenInSeconds <= 0)
            {
                recipe = gameItemFacade.GetGameItemsByType<GIRecipeOpenCrate>().FirstOrDefault(r => r.ApplicableToHash.Contains(hash));
            }
            else
            {
                return false;
            }

            if (recipe == null)
            {
                return false;
            }

            var bank = GetRelatedBank();
            _crateFacade.OpenCrate(bank != null ? bank.PlayerItem : null, PlayerItemCrate, recipe, null);
            return true;
        }

        /// <summary>
        /// The bank whose slots hold this crate, or null.
        /// </summary>
        protected BankDataInfo GetRelatedBank()
        {
            var bankItem = ServiceFactory.Instance.Resolve<InventoryFacade>()
                                         .GetItemsByType(Business.Gameplay.Inventory.Enumerations.EPlayerItemType.Building)
                                         .OfType<PlayerItemBuildingBank>()
                                         .FirstOrDefault(b => b.PlayerCrateSlots.Contains(PlayerItemCrate.PlayerItemId));
            return bankItem != null ? ServiceFactory.Instance.Resolve<BankFacade>().GetBankById(bankItem.ItemId) : null;
        }
    }
}
