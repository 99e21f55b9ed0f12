using Branevia.Pepe.Business.UI.CityPrizes;

namespace Branevia.Pepe.Business.UI
{
    /// <summary>
    /// One reward drop of a crate or store reward popup: the pooled reward icon that the city
    /// prizes show, set through SetReward.
    /// </summary>
    public class CrateRewardItemViewModel : CityPrizeGenericItemViewModel
    {
    }
}
