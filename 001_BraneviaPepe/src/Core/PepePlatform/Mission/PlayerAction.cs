/*
 * Client-side view of one mission action that pairs the player's inventory item with its game
 * definition. From them it derives status, timing, gold reward and the gem cost of a speed-up.
 * Times are millisecond Unix values compared against GlobalTimeFacade server time. The time
 * facade, gold reward, speed-up recipe and its gem ingredient are cached lazily. ClaimReward and
 * SpeedUp check status locally, then delegate to MissionSystemFacade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;
using Frictionless;
using UnityEngine;
using Logger = Branevia.Util.DebugLog;
using ELogCategory = Branevia.Util.ELogCategory;

namespace Branevia.Pepe.Core.PepePlatform.Mission
{
	public class PlayerAction
	{
		public PlayerItemAction PlayerItem { get; protected set; }
		public GIAction GameItem { get; protected set; }

		public IEnumerable<GIItemDropEntity> Rewards;

		private bool _initializedGoldReward;
		private int _goldReward;
		private GlobalTimeFacade _globalTimeFacadeInstance;
		private EMissionActionStatus _status;

		private RecipeIngredient _gemRecipeIngredient;

		private GIRecipeInstantClaimAction _speedUpRecipe;


		public PlayerAction()
		{
			GameItem = new GIAction();
			PlayerItem = new PlayerItemAction();
		}

		/// <summary>
		/// Rewards lists the guaranteed and possible drops at their minimum amounts; it is a lazy
		/// Select, so it is projected again on each enumeration. For Status, StartMillis 0 means
		/// New, a CompleteMillis before server time means Completed, and anything else means
		/// Started.
		/// </summary>
		public PlayerAction(PlayerItemAction playerItem, GIAction action)
		{
			GameItem = action;
			PlayerItem = playerItem;

			var allRewards = new List<RewardDrop>();
			allRewards.AddRange(action.RewardReference.GuaranteedItems);
			allRewards.AddRange(action.RewardReference.PossibleItems);

			Rewards = allRewards.Select(i => new GIItemDropEntity(i.GameItem.Id, i.Min, false));

			if (playerItem.StartMillis == 0)
				Status = EMissionActionStatus.New;
			else if (playerItem.CompleteMillis < _globalTimeFacade.ServerTime())
				Status = EMissionActionStatus.Completed;
			else
				Status = EMissionActionStatus.Started;
		}

		public virtual string PlayerActionId => PlayerItem.PlayerItemId;

		public virtual string CharacterId => PlayerItem.PlayerCharacterId;

		public virtual DateTime StartTime => FromUnixTime(PlayerItem.StartMillis);

		public virtual DateTime CompleteTime => FromUnixTime(PlayerItem.CompleteMillis);

		private GlobalTimeFacade _globalTimeFacade => _globalTimeFacadeInstance ?? (_globalTimeFacadeInstance = ServiceFactory.Instance.Resolve<GlobalTimeFacade>());

		public EMissionActionStatus Status
		{
			get
			{
				// Only this getter promotes Started to Completed once no time remains, and it
				// stores that change; a value assigned through the setter is kept as given.
				if (_status == EMissionActionStatus.Started && RemainingTimeInSecs <= 0)
					_status = EMissionActionStatus.Completed;

				return _status;
			}
			set
			{
				_status = value;

			}
		}

		public bool IsLockingCharacter => Status == EMissionActionStatus.Started || Status == EMissionActionStatus.Completed;

		public virtual long DurationInSecs
		{
			get
			{
				if (Rewards == null) return 1;
				var unixDate = FromUnixTime(GameItem.Duration);
				return DateTimeUtils.TotalSecondsSinceUnixEpoch(unixDate);
			}
		}

		public int RewardGold
		{
			get
			{
				if (_initializedGoldReward) return _goldReward;
				// The flag is set before the null check, so the first read fixes the result: if
				// Rewards is null at that moment, every later read also returns 0.
				_initializedGoldReward = true;
				if (Rewards == null) return 0;

				var goldId = ServiceFactory.Instance.Resolve<Branevia.Pepe.Core.PepePlatform.Facade.InventoryFacade>().Currency.GoldId;
				var gold = Rewards.FirstOrDefault(item => item.ItemId == goldId);
				_goldReward = gold != null ? gold.Amount : 0;
				return _goldReward;
			}
		}

		public int RewardGem => 0;

		public RecipeIngredient GemRecipeIngredient
		{
			get
			{
				// Cached only when found; a missing recipe or ingredient is logged and looked up
				// again on the next read.
				if (_gemRecipeIngredient == null)
				{
					var speedUpRecipe = SpeedUpRecipe;
					if (speedUpRecipe != null)
					{
						var gemId = ServiceFactory.Instance.Resolve<Branevia.Pepe.Core.PepePlatform.Facade.InventoryFacade>().Currency.GemId;
						_gemRecipeIngredient = speedUpRecipe.Ingredients.FirstOrDefault(ig => ig.ItemId == gemId);
						if (_gemRecipeIngredient == null)
						{
							Logger.Error("Gem ingredient not found in recipe for " + GameItem.Id, ELogCategory.Mission);
						}
					}
					else
					{
						Logger.Error("sppedup recipe not found for " + GameItem.Id, ELogCategory.Mission);
					}
				}
				return _gemRecipeIngredient;
			}
		}

		public GIRecipeInstantClaimAction SpeedUpRecipe
		{
			get
			{
				if (_speedUpRecipe == null)
				{
					_speedUpRecipe = ServiceFactory.Instance.Resolve<Branevia.Pepe.Core.PepePlatform.Facade.MissionSystemFacade>().GetSpeedUpRecipe(GameItem.Id);
					if (_speedUpRecipe == null)
					{
						Logger.Error("Speedup recipe not found for " + GameItem.Id, ELogCategory.Mission);
					}

				}
				return this._speedUpRecipe;
			}
		}

		public virtual int SpeedUpGem
		{
			get
			{
				if (GemRecipeIngredient == null) return 0;
				if (DurationInSecs <= 0) return 0;
				var totalTime = this.DurationInSecs;
				// Both operands become float, so the cost is the gem Amount scaled by remaining
				// over total seconds and rounded up: Amount 10 with 30 of 120 seconds left gives
				// ceil(2.5) = 3.
				return Mathf.CeilToInt(GemRecipeIngredient.Amount * (RemainingTimeInSecs / totalTime));
			}
		}

		public virtual float RemainingTimeInSecs
		{
			get
			{
				// A started action counts down from StartMillis + Duration, while an unstarted one
				// reports its full Duration. Example: start 1,000,000, duration 60,000 and server
				// time 1,030,000 give 30,000 ms, which is 30 seconds; negative values clamp to 0.
				var millis = PlayerItem != null && PlayerItem.StartMillis > 0 ?
					PlayerItem.StartMillis + GameItem.Duration - _globalTimeFacade.ServerTime()
					: GameItem.Duration;
				return Mathf.Max(millis, 0) / 1000.0f;
			}
		}

		public virtual void ClaimReward()
		{
			if (Status != EMissionActionStatus.Completed) return;

			// Status becomes Rewarded right after the facade call, whatever that call does with
			// the request.
			ServiceFactory.Instance.Resolve<MissionSystemFacade>().CollectPlayerActionReward(this);

			Status = EMissionActionStatus.Rewarded;
		}


		public virtual bool SpeedUp()
		{
			if (Status != EMissionActionStatus.Started || RemainingTimeInSecs <= 0) return false;

			return ServiceFactory.Instance.Resolve<MissionSystemFacade>().SpeedUpAction(this, SpeedUpRecipe);
		}

		/// <summary>
		/// Treats the value as milliseconds since the UTC Unix epoch.
		/// </summary>
		public static DateTime FromUnixTime(long unixTime)
		{
			var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			return epoch.AddMilliseconds(unixTime);
		}
	}
}
