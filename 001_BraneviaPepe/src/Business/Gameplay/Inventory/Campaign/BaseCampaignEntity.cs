/*
 * Base for campaign, chapter, act and stage entities. It keeps the entity id, a lazily resolved
 * game item of type T, an UnlockStatus and a just-unlocked flag. Subclasses call UpdateStatus with
 * every server status. HasUnlockRequirementChanged asks the game item's requirement for a reason
 * whether it differs from the current status.
 */
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes.Requirements;
using Frictionless;

using Pepe.Client.Services.Transport.Battle.Campaign.V2;

namespace Branevia.Pepe.Business.Gameplay.Inventory.Campaign
{
    public abstract class BaseCampaignEntity<T> where T : GIBaseCampaignItem
    {
        private readonly string _itemId;
        private T _gameItem;

        protected BaseCampaignEntity(string id)
        {
            _itemId = id;
        }

        public UnlockStatus Status { get; private set; }
        public bool JustUnlocked { get; private set; }
        /// <summary>
        /// Resolved through the game item service on first access and then cached; a null result is
        /// not cached, so the lookup repeats on every read.
        /// </summary>
        public T GameItem { get { return _gameItem ?? (_gameItem = ServiceFactory.Instance.Resolve<ClientServices>().Get<BaseGameItemService>().GetGameItemById<T>(_itemId, GameItemType.Unknown)); } }

        /// <summary>
        /// The first call only creates Status, so JustUnlocked stays false then. Later, a change of
        /// Enabled from false to true sets it: false then true gives true, and a further true keeps
        /// it true until ResetJustUnlockedFlag.
        /// </summary>
        protected void UpdateStatus(TUnlockStatus obj)
        {
            if (Status == null)
            {
                Status = new UnlockStatus(obj);
                return;
            }

            // only set flag at the time of change
            // because we keep the just unlocked flag until the hud reset the flag
            if (!JustUnlocked)
            {
                JustUnlocked = (!Status.Enabled && obj.Enabled);
            }

            Status.Enabled = obj.Enabled;
            Status.UpdateLockReasons(obj.LockReasonList);
        }

        public void ResetJustUnlockedFlag()
        {
            JustUnlocked = false;
        }

        /// <summary>
        /// Returns false when the game item defines no requirement for the given reason.
        /// </summary>
        public virtual bool HasUnlockRequirementChanged(ELockReason reason, object data)
        {
            if (GameItem != null)
            {
                ICampaignEntityRequirement requirement = GameItem.GetUnlockRequirement(reason);
                return requirement != null && requirement.HasChanged(Status, data);
            }
            else
            {
                UnityEngine.Debug.LogErrorFormat("[BaseCampaignEntity] GameItem == null. _itemId = {0}", _itemId);
                return false;
            }
        }
    }
}
