/*
 * Local periodic reward service with nothing to deliver: Initialize only marks it initialized, and
 * PeriodicRewards returns a new empty list on every read.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using System.Collections.Generic;
using UnityEngine;
using ELogCategory = Branevia.Util.ELogCategory;

namespace Branevia.Pepe.Core.PepePlatform.Services.PeriodicReward
{
	public class PeriodicRewardLocal : IPeriodicReward
	{
		public PeriodicRewardLocal(ClientServices pParent) : base(pParent)
		{
		}

		public override void Initialize()
		{
			Initialized = true;
		}

		public override void AfterInitialize()
		{
		}

		/// <summary>
		/// Each read allocates a new list, so anything a caller adds to it is lost.
		/// </summary>
		public IEnumerable<PlayerScheduledPeriodicReward> PeriodicRewards => new List<PlayerScheduledPeriodicReward>();
	}
}
