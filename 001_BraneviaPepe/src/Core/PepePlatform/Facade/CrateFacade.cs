/*
 * Tracks the player's crates for the UI. It keeps a lazily filled cache of CrateDataInfo wrappers
 * keyed by player item id, plus two slots: NewCrate for a crate just obtained and OpeningCrate for
 * the crate being opened. Reward drop messages fill NewCrate with a dropped crate, while assign
 * messages, discards and open requests clear it. OpenCrate and OpenShopCrate set OpeningCrate
 * before sending the inventory request, and a failed request clears it again. The constructor
 * registers both message handlers, and OnDestroy removes them.
 */
using System.Linq;
using System.Collections.Generic;
using Frictionless;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.UI.Base;
using Branevia.Messaging;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;

namespace Branevia.Pepe.Core.PepePlatform.Facade
{

    public class CrateFacade
    {

        private readonly InventoryFacade _inventory;
        /// <summary>
        /// Cache of wrappers by PlayerItemId, so repeated lookups of one crate return the same
        /// CrateDataInfo instance; entries are added on lookup and removed only by DiscardCrate.
        /// </summary>
        private readonly Dictionary<string, CrateDataInfo> _crates;
        private readonly IEnumerable<string> _crateModelIds;

        public CrateFacade()
        {
            _inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
            _crates = new Dictionary<string, CrateDataInfo>();

            // Select is lazy, so every Contains on this sequence re-enumerates the crate game
            // items fetched here.
            _crateModelIds =
                ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemsByType(GameItemType.Crate)
                    .Select(i => i.Id);

            MessageRouter.AddListener<AssignCrateMessage>(HandleAssignCrateMessage);
            MessageRouter.AddListener<RewardDropMessage>(OnRewardDropMessageReceived);
        }

        public CrateDataInfo NewCrate { get; private set; }
        public CrateDataInfo OpeningCrate { get; private set; }

        protected void OnDestroy()
        {
            MessageRouter.RemoveListener<AssignCrateMessage>(HandleAssignCrateMessage);
            MessageRouter.RemoveListener<RewardDropMessage>(OnRewardDropMessageReceived);
        }

        private void OnRewardDropMessageReceived(RewardDropMessage obj)
        {
            // Any reward drop ends the current opening, even when the drop holds no crate.
            OpeningCrate = null;
            var crateDropsInfo =
                obj.Drops.Where(i => _crateModelIds.Contains(i.ItemId))
                    .Distinct() // if for whatever reason user somehow won 2 crates in the same drop
                    .ToList();

            var any = crateDropsInfo.Any();

            if (any)
            {
                // Picks the first dropped crate the player owns that is not yet cached and is
                // still Unassigned; when none qualifies, FirstOrDefault gives null and that null
                // is what gets registered.
                var newPPCrate =
                    _inventory.GetItems(crateDropsInfo.Select(i => i.ItemId))
                        .Cast<PlayerItemCrate>()
                        .Where(i => !_crates.ContainsKey(i.PlayerItemId) && i.State == ECrateState.Unassigned)
                        .FirstOrDefault();

                RegisterNewCrate(newPPCrate);
            }
        }

        private void HandleAssignCrateMessage(AssignCrateMessage assignCrateMessage)
        {
            // Once the pending new crate is assigned it no longer counts as new, so the slot is
            // cleared; assigning any other crate leaves NewCrate as it is.
            if (NewCrate != null && assignCrateMessage.CratePlayerItem.PlayerItemId == NewCrate.PlayerItemId)
            {
                NewCrate = null;
            }
        }

        public CrateDataInfo RegisterNewCrate(PlayerItemCrate newCrateItem)
        {
            OpeningCrate = null; //can register the new one and still be 'opening', in that case we need to reset

            NewCrate = new CrateDataInfo(newCrateItem);
            return NewCrate;
        }

        /// <summary>
        /// Makes an already built crate (such as the tutorial's) the pending new crate.
        /// </summary>
        public CrateDataInfo RegisterNewCrate(CrateDataInfo newCrate)
        {
            OpeningCrate = null;
            NewCrate = newCrate;
            return NewCrate;
        }

        /// <summary>
        /// Returns null when the id is unknown or belongs to a non-crate item, because the as cast
        /// fails; otherwise it creates and caches a wrapper on the first request and reuses it
        /// afterwards.
        /// </summary>
        public CrateDataInfo GetPlayerCrateByPlayerItemId(string cratePlayerItemId)
        {
            var item = _inventory.GetItemByPlayerItemId(cratePlayerItemId) as PlayerItemCrate;
            if (item != null)
            {
                CrateDataInfo crateFacadeData;
                if (!_crates.TryGetValue(cratePlayerItemId, out crateFacadeData))
                {
                    crateFacadeData = new CrateDataInfo(item);
                    _crates[cratePlayerItemId] = crateFacadeData;
                }
                return crateFacadeData;
            }
            return null;
        }

        public List<CrateDataInfo> GetAllCrates()
        {
            var crates = _inventory.GetItemsByType(Business.Gameplay.Inventory.Enumerations.EPlayerItemType.Crate);
            var facadeCrates = new List<CrateDataInfo>();
            for (var i = 0; i < crates.Count; i++)
            {
                var c = crates[i];
                CrateDataInfo crateFacadeData;
                if (!_crates.TryGetValue(c.PlayerItemId, out crateFacadeData))
                {
                    crateFacadeData = new CrateDataInfo(c as PlayerItemCrate);
                    _crates[c.PlayerItemId] = crateFacadeData;
                }
                facadeCrates.Add(crateFacadeData);
            }

            return facadeCrates;
        }

        /// <summary>
        /// With onlyLocal set, only the cached wrapper is dropped and the inventory is not asked to
        /// discard the crate; either way a matching NewCrate is cleared.
        /// </summary>
        public void DiscardCrate(string cratePlayerItemId, bool onlyLocal = false)
        {
            if (_crates.ContainsKey(cratePlayerItemId))
            {
                _crates.Remove(cratePlayerItemId);
            }

            if (!onlyLocal)
            {
                _inventory.RequestDiscardCrate(cratePlayerItemId);
            }

            if (NewCrate != null && cratePlayerItemId == NewCrate.PlayerItemId)
            {
                NewCrate = null;
            }
        }

        public void OpenCrate(PlayerItemBuildingBank bank, PlayerItemCrate crate, GIRecipe recipe, System.Action onSuccessCallback)
        {
            // Prefers the cached wrapper, then NewCrate if it is the same item, so the UI keeps
            // the instance it already shows; only then does it build a fresh one.
            OpeningCrate = _crates.ContainsKey(crate.PlayerItemId)
                ? _crates[crate.PlayerItemId]
                : NewCrate != null && NewCrate.PlayerItemId == crate.PlayerItemId
                    ? NewCrate
                    : new CrateDataInfo(crate);
            // A normal open needs a bank, while an instant open may pass a null bank. With any
            // other recipe type, or a normal recipe and no bank, no request is sent, yet
            // OpeningCrate stays set and NewCrate is still cleared below.
            if (recipe is GIRecipeOpenCrate && bank != null)
            {
                _inventory.RequestOpenCrate(bank, crate, ((GIRecipeOpenCrate)recipe).Id, onSuccessCallback, OnOpenCrateError);
            }
            else if (recipe is GIRecipeInstantOpenCrate)
            {
                _inventory.RequestInstantOpenCrate(bank, crate, ((GIRecipeInstantOpenCrate)recipe).Id, onSuccessCallback, OnOpenCrateError);
            }

            if (NewCrate != null && NewCrate.PlayerItemId == crate.PlayerItemId)
            {
                NewCrate = null;
            }
        }

        public int GetCrateCostToOpen(string crateId)
        {
            var sf = ServiceFactory.Instance;
            // Recipes list crates by hash code, so crateId is matched through string.GetHashCode.
            // The cost is the gem ingredient's Amount, and 999999999 is returned when no recipe or
            // no gem ingredient is found.
            var recipe = sf.Resolve<GameItemFacade>().GetGameItemsByType<GIRecipeInstantOpenCrate>().Find(i => i.ApplicableToHash.Contains(crateId.GetHashCode()));
            if (recipe == null)
            {
                return 999999999;
            }
            else
            {
                string gemId = sf.Resolve<InventoryFacade>().Currency.GemId;
                var ingredientData = recipe.Ingredients.FirstOrDefault(i => string.Equals(i.ItemId, gemId, System.StringComparison.Ordinal));
                return ingredientData == null ? 999999999 : ingredientData.Amount;
            }

        }

        /// <summary>
        /// Error callback for both open requests; clearing OpeningCrate keeps a failed crate from
        /// staying marked as opening.
        /// </summary>
        private void OnOpenCrateError()
        {
            OpeningCrate = null;
        }

        public void OpenShopCrate(PlayerItemCrate crate, GIRecipeInstantOpenCrate recipe, System.Action onSuccessCallback)
        {
            // Sets OpeningCrate and switches the UI to CRATES_POPUP before sending the instant
            // open with no bank.
            OpeningCrate = new CrateDataInfo(crate);
            UIManager.Instance.ChangeState("CRATES_POPUP");
            _inventory.RequestInstantOpenCrate(null, crate, recipe.Id, onSuccessCallback, OnOpenCrateError);
        }

        public void ResetCrateContext()
        {
            NewCrate = null;
        }

        public void GetFromDeliverySystem()
        {
            // Replaces NewCrate with the delivery system's first crate and, unlike
            // RegisterNewCrate, leaves OpeningCrate as it was.
            NewCrate = ServiceFactory.Instance.Resolve<Branevia.Pepe.Business.Gameplay.IntegrationFacade.DeliverySystemFacade>().FirstCrate();
        }

    }
}
