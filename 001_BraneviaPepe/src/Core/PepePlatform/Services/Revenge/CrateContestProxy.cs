/*
 * Turns a crate contest change into a CrateContestStateChangedMessage on the message router. A
 * Remove first marks the local player's bank as having had a crate stolen, and stops without
 * sending any message if the crate holds no info or bank for the local account. Any other reason
 * than None, Modify or Remove sends nothing.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Account;

namespace Branevia.Pepe.Core.PepePlatform.Services.Revenge
{
    public static class CrateContestProxy
    {
        public static void UpdateContestState(ECrateContestUpdateReason reason, PlayerItemCrate crate, string localBankId)
        {
            switch (reason)
            {
                case ECrateContestUpdateReason.None:
                case ECrateContestUpdateReason.Modify:
                    MessageRouter.RaiseMessage(new CrateContestStateChangedMessage
                    {
                        Crate = crate,
                        LocalBankId = localBankId
                    });
                    break;
                case ECrateContestUpdateReason.Remove:
                    // Resolved only in this branch, since only removals touch bank data.
                    var bankFacade = Frictionless.ServiceFactory.Instance.Resolve<BankFacade>();

                    var info = crate.GetInfoFromAccountId(AccountSystem.Instance.Owner);
                    if (info == null) return;
                    // The bank id comes from the local account's side of the crate, not from
                    // localBankId, and is used below as the key for the bank lookup.
                    var bankId = info.PlayerBankId;
                    if (string.IsNullOrEmpty(bankId)) return;

                    var bankData = bankFacade.GetBankByPlayerId(bankId);
                    if (bankData != null)
                    {
                        // A missing bank only skips the flag; the message is still raised below.
                        bankData.PlayerItem.HadCrateStolen = true;
                    }

                    MessageRouter.RaiseMessage(new CrateContestStateChangedMessage
                    {
                        Crate = crate,
                        LocalBankId = localBankId
                    });
                    break;
            }
        }
    }
}
