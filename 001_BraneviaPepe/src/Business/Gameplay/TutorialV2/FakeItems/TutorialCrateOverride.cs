using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.FakeItems
{
    /// <summary>
    /// An Override of the CrateDataInfo for tutorial crates: it has no cost to open and uses its own time to open
    /// </summary>
    public class TutorialCrateOverride : CrateDataInfo
    {
        private readonly int _time;

        public TutorialCrateOverride(PlayerItemCrate playerItemCrate, int time) : base(playerItemCrate)
        {
            _time = time;
            // Marks the wrapped item itself, so the flag stays on the player item beyond this
            // wrapper.
            playerItemCrate.IsTutorialItem = true;
        }

        /// <summary>
        /// Overriding base class, we do not want this crate to have a cost to open, it is tutorial
        /// </summary>
        public override int CostToOpen
        {
            get { return 0; }
        }

        /// <summary>
        /// Overriding base class
        /// </summary>
        public override bool OpenCrate(bool instantOpen)
        {
            // The crate may have no bank, in which case it is opened with a null bank item and no
            // unassign steps follow.
            var bank = GetRelatedBank();

            // Opens directly through the crate facade, we want to avoid cases like using diamonds to open it
            _crateFacade.OpenCrate(bank?.PlayerItem, PlayerItemCrate, null, null);

            if (bank != null)
            {
                MessageRouter.RaiseMessage(new AssignCrateMessage
                {
                    Assigned = false,
                    BankPlayerItem = bank.PlayerItem,
                    CratePlayerItem = PlayerItemCrate
                });

                bank.ResetDefenders();
                // Frees the bank slot after the unassign message, so listeners still see the crate
                // in its slot.
                bank.PlayerItem.PlayerCrateSlots.Remove(PlayerItemCrate.PlayerItemId);
            }

            // Always reports success, whatever the facade did.
            return true;
        }
        public override int TimeToOpenInSeconds
        {
            get { return _time; }
        }
    }
}
