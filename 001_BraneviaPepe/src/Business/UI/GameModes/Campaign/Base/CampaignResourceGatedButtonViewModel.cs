/*
 * Makes campaign buttons cost the battle resource. Each show feeds the base resource-gated button
 * the cost item and quantity from the matchmaking battle config, naming the buy-energy popup.
 */
using Branevia.Pepe.Business.UI.Buttons.Base;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;

namespace Branevia.Pepe.Business.UI.GameModes.Campaign.Base
{
  public abstract class CampaignResourceGatedButtonViewModel : ResourceGatedButtonViewModel
  {
    protected CampaignResourceGatedButtonViewModel()
    {

    }
    
    public override void OnShow()
    {
      var matchMakingFacade = ServiceFactory.Instance.Resolve<MatchMakingFacade>();
      // Must precede base.OnShow so the base works with the current battle cost.
      SetData(new ResourceGatedButtonData
      {
        ResourceId = matchMakingFacade.BattleConfig.BattleCostItemId,
        ResourceCost = matchMakingFacade.BattleConfig.BattleCostQuantity,
        NotEnoughResourcePopupUIState = "BUY_ENERGY_POPUP"
      });
      base.OnShow();
    }
  }
}
