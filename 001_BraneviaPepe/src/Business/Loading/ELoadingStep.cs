/*
 * Loading steps in declared order, from Start at 0 to Explosion at 9; Count is 10, which is the
 * number of steps before it.
 */
namespace Branevia.Pepe.Business.Loading
{
    public enum ELoadingStep
    {
        Start,
        CheckConnectionState,
        InitialContentDownload,
        LoadAccount,
        AccountRecover,
        RegionSetupInit,
        InitializeClientServices,
        RequestPreloadScenes,
        WaitClientServices,
        Explosion,
        Count
    }
}
