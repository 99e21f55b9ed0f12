using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen.Bank
{
    /// <summary>
    /// The bank slot animator's states beyond the bank statuses, whose values the animator shares
    /// with BankSlotStatus.
    /// </summary>
    public enum EBankSlotAnimationState
    {
        Lost = BankSlotStatus.Lost,
        None = BankSlotStatus.None,
        ReadyToOpen = BankSlotStatus.None + 1
    }
}
