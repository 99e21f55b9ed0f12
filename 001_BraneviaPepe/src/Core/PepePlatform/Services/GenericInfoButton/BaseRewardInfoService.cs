/*
 * Declares the abstract, callback-based lookups a reward-info service must provide: by reward id,
 * gacha reward, product, a list of ids, and hash ids.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;

namespace Branevia.Pepe.Core.PepePlatform.Services.GenericInfoButton
{
	public abstract class BaseRewardInfoService : IClientSubService
	{
		/// <summary>
		/// The error callback defaults to null, so implementations get null whenever a caller omits
		/// it.
		/// </summary>
		public abstract void GetRewardInfo(string rewardId, Action<RewardInfoList> callback,
			Action errorCallback = null);
		public abstract void GetGachaRewardInfo(string rewardId, Action<RewardInfoList> callback,
			Action errorCallback = null);
        public abstract void GetProductRewardInfo(string productId, Action<RewardInfoList> callback,
            Action errorCallback = null);
		public abstract void ListRewardInfo(List<string> rewardIds, Action<List<RewardInfoList>> callback,
			Action errorCallback = null);
		public abstract void ListRewardHashInfo(List<string> hashIds,
			Action<Dictionary<string, RewardInfoList>> callback,
			Action errorCallback = null);


		/// <summary>
		/// Only subclasses can construct it; the parent goes straight to the base.
		/// </summary>
		protected BaseRewardInfoService(ClientServices pParent) : base(pParent)
		{
		}
	}
}
