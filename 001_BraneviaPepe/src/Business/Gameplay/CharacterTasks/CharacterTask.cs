/*
 * Models one character task: a game-item action whose state comes from a player item, the
 * character's building level and the other tasks of the same character. GameItem prefers an
 * override over the original action, so ID, type, duration and level limits follow the override
 * while Name and rewards use the original. SetPlayerItem, SetGameItemOverride and UpdateState all
 * lead into GetCurrentState. The Start methods set transition states directly, and unforced
 * updates keep those states. Durations and start times are divided by 1000 to give seconds.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CharacterTasks
{
	public class CharacterTask
	{
		/// <summary>
		/// Finishing is pinned to 13 and SpeedingUp to 9, so the values run Started 8, SpeedingUp
		/// 9, Claimable 10, Claiming 11, Claimed 12, Finishing 13 with no duplicates. Loading (0)
		/// is the default before any update and is not a transition state.
		/// </summary>
		public enum EState
		{
			Loading,

			Locking,
			LockedByBeingUpgrade,
			LockedByBuildingLevel,
			LockedByCharacterBusy,

			Unlocking,

			Startable,

			Starting,
			Started,
			Finishing = 13,

			SpeedingUp = 9,
			Claimable,
			Claiming,
			Claimed
		}

		public readonly string CharacterName;
		public readonly string Name;

		public readonly string CharacterId;

		public readonly GIRecipeInstantClaimAction SpeedUpRecipe;

		protected readonly BuildingFacade _buildingFacade;
		protected PlayerItemAction PlayerItem;
		public EState CurrentState { get; protected set; }
		public long FinishTime { get; private set; }

		private readonly string _buildingId;
		/// <summary>
		/// First ingredient of SpeedUpRecipe whose ItemId matches the gem ID, or null if there is
		/// none; null makes GetSpeedUpCost return 0.
		/// </summary>
		private readonly RecipeIngredient _gemRecipeIngredient;

		private readonly GIAction _originalGameItem;
		/// <summary>
		/// When set, this replaces _originalGameItem for every member that reads GameItem.
		/// </summary>
		private GIAction _gameItemOverride;

		public CharacterTask()
		{
			_originalGameItem = new GIAction();
			PlayerItem = new PlayerItemAction();
			// FinishTime stays at the maximum until a player item or StartStart gives a real end
			// time.
			FinishTime = Int64.MaxValue;
		}

		public CharacterTask(GIAction originalGameItem, GIAction gameItemOverride, PlayerItemAction playerItem, string characterId, long serverTime,
							 GIRecipeInstantClaimAction speedUpRecipe, string gemId, string characterName, string characterBuildingId, BuildingFacade buildingFacade)
		{
			_originalGameItem = originalGameItem;
			_gameItemOverride = gameItemOverride;

			_buildingFacade = buildingFacade;

			SpeedUpRecipe = speedUpRecipe;
			_gemRecipeIngredient = SpeedUpRecipe.Ingredients.Find(ig => ig.ItemId == gemId);

			CharacterId = characterId;
			CharacterName = characterName;
			// For example, character "Miner" with action "Dig" gives "miner_dig"; the override's
			// name is never used.
			Name = (CharacterName + "_" + _originalGameItem.Name).ToLower();

			_buildingId = characterBuildingId;

			// PlayerItem is still null here, so SetPlayerItem also sets FinishTime. Without a
			// player item, Loading is not a transition state, so the unforced update still runs,
			// and the null task list skips the sibling checks.
			if (playerItem != null)
			{
				SetPlayerItem(serverTime, playerItem);
			}
			else
			{
				UpdateState(serverTime, null);
			}
		}

		public string PlayerItemActionId
		{
			get { return PlayerItem != null ? PlayerItem.PlayerItemId : String.Empty; }
		}

		public string Id
		{
			get { return GameItem.Id; }
		}

		public GIAction.EActionType Type
		{
			get { return GameItem.ActionType; }
		}

		/// <summary>
		/// Locking and Unlocking count as transitions but not as progress; Started and Claimable
		/// count as progress but not as transitions.
		/// </summary>
		public bool IsInProgressState
		{
			get
			{
				return CurrentState == EState.Starting ||
					   CurrentState == EState.Started ||
					   CurrentState == EState.Finishing ||
					   CurrentState == EState.Claimable ||
					   CurrentState == EState.SpeedingUp ||
					   CurrentState == EState.Claiming;
			}
		}

		public bool IsInTransitionState
		{
			get
			{
				return CurrentState == EState.Locking ||
					   CurrentState == EState.Unlocking ||
					   CurrentState == EState.Starting ||
					   CurrentState == EState.Finishing ||
					   CurrentState == EState.SpeedingUp ||
					   CurrentState == EState.Claiming;
			}
		}

		protected GIAction GameItem
		{
			get { return _gameItemOverride ?? _originalGameItem; }
		}

		public string RewardId
		{
			// A reward reference's ID wins over the plain RewardId.
			get { return GameItem.RewardReference != null ? GameItem.RewardReference.Id : GameItem.RewardId; }
		}

		public int ActionAllocationPointsCost
		{
			get { return GameItem.ActionAllocationPointsCost; }
		}

		public string BuildingName
		{
			get { return _buildingFacade.GetBuildingByGameItemId(_buildingId).Name; }
		}

		public int HouseMinimumLevel
		{
			get { return GameItem.HouseMinimumLevel; }
		}

		public virtual float GetRemainingTimeInSecs(long serverTime)
		{
			// Not started means the full Duration. Once started, StartMillis 1000, Duration 60000
			// and serverTime 21000 give 40000 ms, or 40 s. The Min caps the value at Duration if
			// serverTime is before the start, and the Max keeps it at 0 after the end.
			float remainingTime = (PlayerItem != null && PlayerItem.StartMillis > 0) ?
				Mathf.Min(((PlayerItem.StartMillis + GameItem.Duration) - serverTime), GameItem.Duration) : GameItem.Duration;
			return Mathf.Max(remainingTime, 0) / 1000f;
		}

		/// <summary>
		/// The cost scales with the remaining share of the duration. For example, 10 gems with 40
		/// of 60 s left gives 6.67, which rounds up to 7. The result is never below 1 while
		/// Duration is positive and the recipe costs gems, even with nothing left; without a gem
		/// ingredient it is 0.
		/// </summary>
		public virtual int GetSpeedUpCost(long serverTime)
		{
			if (GameItem.Duration <= 0 || _gemRecipeIngredient == null)
			{
				return 0;
			}

			var remainingTime = GetRemainingTimeInSecs(serverTime);
			var totalTime = (GameItem.Duration / 1000f);
			var percentage = (remainingTime / totalTime);
			var totalCost = _gemRecipeIngredient.Amount * percentage;

			return Mathf.Max(Mathf.CeilToInt(totalCost), 1);
		}

		/// <summary>
		/// Lists guaranteed drops and then possible drops of the original action, taking each
		/// drop's Min as the amount; unlike GetCurrentRewards, this method needs RewardReference to
		/// be non-null.
		/// </summary>
		public virtual GIItemDropEntity[] GetRewards()
		{
			List<RewardDrop> rewards = new List<RewardDrop>();
			rewards.AddRange(_originalGameItem.RewardReference.GuaranteedItems);
			rewards.AddRange(_originalGameItem.RewardReference.PossibleItems);

			var entities = new GIItemDropEntity[rewards.Count];
			for (var i = 0; i < rewards.Count; i++)
			{
				var rewardDrop = rewards[i];
				entities[i] = new GIItemDropEntity(rewardDrop.ItemId, rewardDrop.Min, false);
			}

			return entities;
		}

		public virtual List<RewardDrop> GetCurrentRewards()
		{
			List<RewardDrop> rewards = new List<RewardDrop>();

			// An action without a reward reference yields an empty list.
			if(_originalGameItem.RewardReference != null)
			{
				rewards.AddRange(_originalGameItem.RewardReference.GuaranteedItems);
				rewards.AddRange(_originalGameItem.RewardReference.PossibleItems);
			}			

			return rewards;
		}

		/// <summary>
		/// Starting is a transition state, so unforced UpdateState calls keep it until
		/// SetPlayerItem or SetGameItemOverride forces a new evaluation. FinishTime counts from the
		/// global server time, not from a passed-in time.
		/// </summary>
		public virtual void StartStart()
		{
			CurrentState = EState.Starting;
			FinishTime = ServiceFactory.Instance.Resolve<GlobalTimeFacade>().ServerTime() + GameItem.Duration;
		}

		/// <summary>
		/// Claiming, like SpeedingUp below, is a transition state that holds until a forced update.
		/// </summary>
		public virtual void StartClaim()
		{
			CurrentState = EState.Claiming;
		}

		public virtual void StartSpeedUp()
		{
			CurrentState = EState.SpeedingUp;
		}

		public bool SetPlayerItem(long serverTime, PlayerItemAction playerItem)
		{
			// The same instance changes nothing and returns false. Any different instance, null
			// included, forces a new state evaluation and returns true even if the state stays the
			// same.
			if (ReferenceEquals(PlayerItem, playerItem))
			{
				return false;
			}

			// FinishTime is set only on the step from no player item to one; replacing an existing
			// item keeps the earlier FinishTime.
			if (PlayerItem == null && playerItem != null)
			{
				FinishTime = playerItem.StartMillis + GameItem.Duration;
			}

			PlayerItem = playerItem;

			UpdateState(serverTime, null, true);

			return true;
		}

		public bool SetGameItemOverride(long serverTime, GIAction gameItemOverride)
		{
			// A null override is rejected, so this method cannot clear an override once it is set.
			if (gameItemOverride == null)
			{
				return false;
			}

			if (ReferenceEquals(_gameItemOverride, gameItemOverride))
			{
				return false;
			}

			_gameItemOverride = gameItemOverride;

			UpdateState(serverTime, null, true);

			return true;
		}

		public bool UpdateState(long serverTime, List<CharacterTask> currentActions, bool forceUpdate = false)
		{
			var lastState = CurrentState;
			CurrentState = GetCurrentState(serverTime, currentActions, forceUpdate);
			// True only when the derived state differs from the previous one.
			return lastState != CurrentState;
		}

		protected int GetBuildingCurrentLevel()
		{
			var building = _buildingFacade.GetBuildingByGameItemId(_buildingId);
			// A missing building, or one without a player item, counts as level 0.
			return building != null && building.PlayerItem != null ? building.PlayerItem.Level : 0;
		}

		/// <summary>
		/// The checks run in a fixed order and the first match wins.
		/// </summary>
		private EState GetCurrentState(long serverTime, List<CharacterTask> currentTasks, bool forceUpdate)
		{
			// Without forceUpdate, a transition state set by a Start method survives.
			if (IsInTransitionState && !forceUpdate)
			{
				return CurrentState;
			}

			if (PlayerItem != null)
			{
				// A player item means the task is running: Started while time remains, Claimable
				// once the remaining time reaches 0.
				return (GetRemainingTimeInSecs(serverTime) > 0) ? EState.Started : EState.Claimable;
			}

			var characterBuildingLevel = GetBuildingCurrentLevel();

			// A building above the action's maximum level has outgrown this task.
			if (characterBuildingLevel > GameItem.HouseMaximumLevel)
			{
				return EState.LockedByBeingUpgrade;
			}

			// With a null list, the minimum-level and busy checks are skipped and the task is
			// Startable.
			if (currentTasks != null)
			{
				var tasksFromSameCharacter = currentTasks.FindAll(task => task.CharacterId == CharacterId);
				// Removes this instance so the task is not compared with itself.
				tasksFromSameCharacter.Remove(this);

				if (characterBuildingLevel < GameItem.HouseMinimumLevel)
				{
					var tasksFromSameCharacterWithSameActionType = tasksFromSameCharacter.FindAll(task => task.GameItem.ActionType == Type);
					// TrueForAll is true for an empty list, so with no same-type sibling the
					// result is LockedByBuildingLevel. For example, a minimum level of 3, building
					// level 2 and a same-type sibling with minimum level 1 give
					// LockedByBeingUpgrade, since 1 is not above 3.
					if (tasksFromSameCharacterWithSameActionType.TrueForAll(task => task.GameItem.HouseMinimumLevel > GameItem.HouseMinimumLevel))
					{
						return EState.LockedByBuildingLevel;
					}

					return EState.LockedByBeingUpgrade;
				}

				// Only the first in-progress sibling counts: a sibling of the same type gives
				// LockedByBeingUpgrade, one in a transition gives Locking, and any other gives
				// LockedByCharacterBusy.
				CharacterTask characterStarted = tasksFromSameCharacter.Find(task => task.IsInProgressState);
				if (characterStarted != null)
				{
					if (characterStarted.Type == Type)
					{
						return EState.LockedByBeingUpgrade;
					}

					return characterStarted.IsInTransitionState ? EState.Locking : EState.LockedByCharacterBusy;
				}
			}

			return EState.Startable;
		}
		/// <summary>
		/// Multi-line dump of fields and derived properties, one "Label: value" per line.
		/// </summary>
		public override string ToString()
		{
			var stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("CharacterName: " + CharacterName);
			stringBuilder.AppendLine("Name: " + Name);
			stringBuilder.AppendLine("CharacterId: " + CharacterId);
			stringBuilder.AppendLine("SpeedUpRecipe: " + SpeedUpRecipe);
			stringBuilder.AppendLine("PlayerItem: " + PlayerItem);
			stringBuilder.AppendLine("_buildingId: " + _buildingId);
			stringBuilder.AppendLine("_gemRecipeIngredient: " + _gemRecipeIngredient);
			stringBuilder.AppendLine("_originalGameItem: " + _originalGameItem);
			stringBuilder.AppendLine("_gameItemOverride: " + _gameItemOverride);

			stringBuilder.AppendLine("CurrentState: " + CurrentState);
			stringBuilder.AppendLine("PlayerItemActionId: " + PlayerItemActionId);
			stringBuilder.AppendLine("Id: " + Id);
			stringBuilder.AppendLine("Type: " + Type);
			stringBuilder.AppendLine("ActionAllocationPointsCost: " + ActionAllocationPointsCost);
			stringBuilder.AppendLine("HouseMinimumLevel: " + HouseMinimumLevel);
			stringBuilder.AppendLine("RewardId: " + RewardId);
			stringBuilder.AppendLine("BuildingName: " + BuildingName);

			return stringBuilder.ToString();
		}
	}
}
