/*
 * States of a bank slot. Values are implicit, so None is 8 and the default value is Locked.
 */
namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    public enum BankSlotStatus
    {
        Locked,
        Available,
        Busy,
        Lost,
        Contested,
        Unprotected,
        Revenge,
        UnderAttack,
        None,
        CanClaim,
        AvailableHadCrateStolen
    }
}
