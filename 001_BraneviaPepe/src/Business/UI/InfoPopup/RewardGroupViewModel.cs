/*
 * Holds one group of reward items for a child view. SetData publishes the list in Rewards, and
 * OnHide clears it. A payload that is not a List<RewardInfoItem> gives null through the as cast.
 */
using System.Collections.Generic;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;


namespace Branevia.Pepe.Business.UI.InfoPopup
{
    public class RewardGroupViewModel : ViewModel
    {
        #region BINDINGS
        public PropertyBinding<List<RewardInfoItem>>      Rewards     = new PropertyBinding<List<RewardInfoItem>>();
        #endregion
        #region CONVARS

        #endregion
        #region METHODS

        public RewardGroupViewModel()
        {
        }
        
        public override void SetData(object data)
        {
            Rewards.Value = data as List<RewardInfoItem>;
        }

        public override void OnHide()
        {
            Rewards.Value = null;
        }

        #endregion
    }
}
