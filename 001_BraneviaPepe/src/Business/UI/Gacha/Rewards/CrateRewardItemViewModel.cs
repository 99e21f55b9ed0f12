using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Gacha.Rewards
{
	/// <summary>
	/// One reward of an opened crate in the reward popups: SetReward keeps the drop and OnShow
	/// shows its icon, amount and whether it is a special drop.
	/// </summary>
	public class CrateRewardItemViewModel : ViewModel
	{
		public PropertyBinding<Sprite> Icon;
		public PropertyBinding<string> Amount;
		public PropertyBinding<bool>   IsSpecialDrop;

		private GIItemDropEntity _reward;

		public void SetReward(GIItemDropEntity reward)
		{
			_reward = reward;
		}

		public override void OnShow()
		{
			base.OnShow();
			if (_reward == null)
			{
				return;
			}

			var assets = ServiceFactory.Instance.Resolve<AssetFacade>();
			if (assets != null)
			{
				Icon.Value = assets.GetGameItemSetupIconById(_reward.ItemId, AssetFacade.EIconType.Regular);
			}
			Amount.Value        = "x" + _reward.Amount;
			IsSpecialDrop.Value = _reward.IsSpecialDrop;
		}
	}
}
