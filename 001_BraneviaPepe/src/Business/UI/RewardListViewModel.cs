/*
 * Turns a RewardInfoList passed to SetData into one list of reward items for the Rewards binding,
 * after the RewardInjection resolved from ServiceFactory adds any leaderboard point rewards.
 */
using System.Collections.Generic;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;
using CommonData = Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using Frictionless;

namespace Branevia.Pepe.Business.UI
{
    /// <summary>
    /// Subviewmodel of RewardDialogViewModel.
    /// </summary>
    public class RewardListViewModel : ViewModel
    {
        public PropertyBinding<List<RewardInfoItem>> Rewards;
        private RewardInjection _rewardInjection;

        public RewardListViewModel() : base()
        {
        }

        public override void SetData(object data)
        {
            base.SetData(data);

            var rewardInfoList = data as RewardInfoList;
            // Any other data, null included, clears the binding.
            if (rewardInfoList == null)
            {
                Rewards.Value = null;
                return;
            }

            if (_rewardInjection == null) _rewardInjection = ServiceFactory.Instance.Resolve<RewardInjection>();
            rewardInfoList = _rewardInjection.GetUpdatedRewards(rewardInfoList.RewardId, rewardInfoList);

            // Guaranteed items come first, then all items are sorted by ascending weight. Injected
            // rewards have weight 0, so they come before positive weights, and because List.Sort
            // is not stable, equal weights may change order.
            var result = new List<RewardInfoItem>(rewardInfoList.Guaranteed);
            result.AddRange(rewardInfoList.Possible);

            result.Sort((a, b) => a.Weight.CompareTo(b.Weight));
            Rewards.Value = result;
        }
    }
}
