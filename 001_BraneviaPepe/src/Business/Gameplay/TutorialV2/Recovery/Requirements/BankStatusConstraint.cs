/*
 * A recovery requirement that checks the crate of a named bank against a chosen status. SetData
 * copies the bank name and status from serialized data. IsSatisfied first requires the base
 * constraint, then finds the bank through its game item. It compares the crate's ready time with
 * server time and the player's gems with the crate's opening cost.
 */
using System;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Recovery.Requirements
{
    [Serializable]
    public class BankStatusConstraint : BaseRequirementConstraint
    {
        /// <summary>
        /// EnoughGemsToOpen and InsufficientGemsToOpen apply only to crates that are not ready yet,
        /// while FreeToOpen applies to ready ones.
        /// </summary>
        public enum EStatus
        {
            NoCrate,
            HasCrate,
            FreeToOpen,
            EnoughGemsToOpen,
            InsufficientGemsToOpen
        }

        public string BankName;
        public EStatus Status;

        public override void SetData(string data)
        {
            var constraint = Deserialize<BankStatusConstraint>(data);
            // When deserialization yields null, the current values are kept.
            if (constraint == null)
            {
                return;
            }

            BankName = constraint.BankName;
            Status = constraint.Status;
        }

        public override bool IsSatisfied()
        {
            if (!base.IsSatisfied())
            {
                return false;
            }

            var gameItem = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemByName(BankName, GameItemType.Unknown);
            // An unknown bank name makes the requirement unsatisfied.
            if (gameItem == null)
            {
                return false;
            }

            var bankFacade = ServiceFactory.Instance.Resolve<BankFacade>();
            var bankInfo = bankFacade.GetBankById(gameItem.Id);
            var bankCrate = bankInfo.GetCrate();

            var hasEnoughGemsToOpen = false;
            if (bankCrate != null)
            {
                var crateInfo = new CrateDataInfo(bankCrate);
                var gemAmount = ServiceFactory.Instance.Resolve<InventoryFacade>().Currency.Gem;
                // For example, 50 gems against a cost of 50 counts as enough, because the test is
                // greater-or-equal. Without a crate this stays false.
                hasEnoughGemsToOpen = gemAmount >= crateInfo.CostToOpen;
            }

            switch (Status)
            {
                case EStatus.NoCrate:
                    return bankCrate == null;
                case EStatus.HasCrate:
                    return bankCrate != null;
                case EStatus.EnoughGemsToOpen:
                    // A ReadyAtMillis later than server time means the crate is still waiting. For
                    // example, ready at 10000 with server time 9000 is waiting, so this returns
                    // true only with enough gems.
                    return bankCrate != null && bankCrate.ReadyAtMillis > ServiceFactory.Instance.Resolve<GlobalTimeFacade>().ServerTime() && hasEnoughGemsToOpen;
                case EStatus.InsufficientGemsToOpen:
                    return bankCrate != null && bankCrate.ReadyAtMillis > ServiceFactory.Instance.Resolve<GlobalTimeFacade>().ServerTime() && !hasEnoughGemsToOpen;
                case EStatus.FreeToOpen:
                    // A ready time equal to server time already counts as free to open.
                    return bankCrate != null && bankCrate.ReadyAtMillis <= ServiceFactory.Instance.Resolve<GlobalTimeFacade>().ServerTime();
                default:
                    return false;
            }
        }
    }
}
