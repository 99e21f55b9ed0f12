/*
 * Names the bank view states: filter enabled, showing an assigned crate, returning to the filter.
 */
namespace Branevia.Pepe.Business.Gameplay.HomeScreen.Bank
{
    public enum EHomeScreenBankState
    {
        FilterEnabled,
        ShowAssignedCrate,
        ReturnToFilterEnabled
    }
}
