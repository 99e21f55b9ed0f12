/*
 * Where a resource can come from; None is zero and the default value.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.ResourceSearch
{
    public enum ESourceType
    {
        None,
        Crate,
        CharacterTask,
        Gacha,
        CrateStore,
        CampaignStage,
        ToonStore,
        ReverseLookupFallback,
        StoreProduct
    }
}
