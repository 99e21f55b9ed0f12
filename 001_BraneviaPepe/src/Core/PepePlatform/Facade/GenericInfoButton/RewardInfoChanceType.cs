/*
 * How likely a listed reward is: guaranteed, one guaranteed, possible or jackpot.
 */
namespace Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton
{
    public enum RewardInfoChanceType
    {
        Guaranteed,
        OneGuaranteed,
        Possible,
        Jackpot,
    }
}
