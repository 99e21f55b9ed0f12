/*
 * RevengeFacade asks the revenge service to fetch the revenge list. RevengeDataInfo copies a
 * revenge player item into flat fields and maps its state to a bank slot status.
 * CreateRevengeMessage carries only a success flag.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;

namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    public class RevengeFacade
    {
        private readonly Revenge.IRevengeService _service;

        public RevengeFacade()
        {
            _service = Frictionless.ServiceFactory.Instance.Resolve<Branevia.Pepe.Core.PepePlatform.ClientServices>().Get<Branevia.Pepe.Core.PepePlatform.Revenge.IRevengeService>();
        }

        public void UpdateInfo()
        {
            // Only triggers the service request; nothing is returned to the caller.
            _service.GetRevengeList();
        }
    }

    public class RevengeDataInfo
    {
        public string RevengeId;
        public string BankPlayerItemId;
        public string CrateGameItemId;
        public string CratePlayerItemId;
        public BankSlotStatus BankState;
        public string OpponentId;
        public string OpponentName;
        public int OpponentLevel;

        public RevengeDataInfo(PlayerItemRevenge playerRevenge)
        {
            RevengeId = playerRevenge.PlayerItemId;
            BankPlayerItemId = playerRevenge.PlayerBankId;
            CrateGameItemId = playerRevenge.CrateId;
            // CratePlayerItemId is taken from StolenCrateId, not from CrateId.
            CratePlayerItemId = playerRevenge.StolenCrateId;
            OpponentId = playerRevenge.PranksterId;
            OpponentName = playerRevenge.PranksterName;
            OpponentLevel = playerRevenge.PranksterLevel;
            
            
            // Two pairs of states share a status: Active and Available both map to Revenge, and
            // AttackFail and CrateReturned both map to Busy. Any state not listed leaves BankState
            // at the enum's default value.
            switch (playerRevenge.State)
            {
                case EPlayerRevengeState.Active:
                case EPlayerRevengeState.Available:
                    BankState = BankSlotStatus.Revenge;
                    break;
                case EPlayerRevengeState.AttackFail:
                case EPlayerRevengeState.CrateReturned:
                    BankState = BankSlotStatus.Busy;
                    break;
                case EPlayerRevengeState.RaidInProgress:
                    BankState = BankSlotStatus.UnderAttack;
                    break;
                case EPlayerRevengeState.Expired:
                    BankState = BankSlotStatus.Lost;
                    break;
                case EPlayerRevengeState.Spent:
                    BankState = BankSlotStatus.None;
                    break;
            }
        }
    }
    public class CreateRevengeMessage
    {
        public bool Success;
    }
}
