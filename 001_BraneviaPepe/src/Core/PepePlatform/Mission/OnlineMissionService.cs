/*
 * Online mission service that turns mission operations into platform requests sent through
 * PepePlatformFacade.MakeRequest. Each request carries the inventory's CacheUpdateCallback, a
 * success handler and ShowErrorResponse, which reports a critical service error in the
 * CharacterTask group. Starting an action broadcasts MissionStartActionEvent through
 * MessageRouter. Claiming and speeding up share OnClaimRewardSuccess, which builds the result from
 * the server's item drops, refreshes the character's tasks and fires OnClaimPlayerActionReward.
 * Initialization is synchronous and leaves the service Ready.
 */
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Mission;
using Branevia.Pepe.Core.PepePlatform.Services;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using System.Linq;
using Branevia.Messaging;
using Pepe.Client.Services;
using Pepe.Client.Services.Common.Model.Request;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service.Mission.Action;
using Pepe.Client.Services.Service.Recipe.Mission.Action;
using Pepe.Client.Services.Transport.Mission.V1;
using Pepe.Client.Services.Transport.Mission.V1.Action;
using Pepe.Client.Services.Transport.Recipe;
using Pepe.Client.Services.Transport.Recipe.Mission.Action;
using Pepe.Client.Services.Transport.Recipe.Mission.Data;
using Thrift.Protocol;

namespace Branevia.Pepe.Core.PepePlatform.Mission
{
	public class OnlineMissionService : BaseMissionService
	{
		public OnlineMissionService(ClientServices pParten) : base(pParten)
		{
		}

		public override void Initialize()
		{
			Initialized = true;
			Status = EStatus.Ready;
		}

		public override void AfterInitialize()
		{
			AnalyticsInitComplete = AnalyticsInitSuccess = true;
		}

		private void ShowErrorResponse(ErrorResponse response)
		{
			NotifyCriticalError(Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors.ServiceErrorFactory.Instance.GetServiceError(
				Branevia.Pepe.Core.PepePlatform.Errors.EServiceErrorGroup.CharacterTask, response));
		}

		private void OnStartActionSuccess(PlayerAction playerAction)
		{
			MessageRouter.RaiseMessage(new MissionStartActionEvent{ PlayerAction = playerAction});
		}

		/// <summary>
		/// Only the character id and the action's game item id are sent; the success handler
		/// ignores the response and reports the PlayerAction that was passed in.
		/// </summary>
		public override void StartAction(PlayerAction pPlayerAction)
		{
			var request = new TStartActionRequest
			{
				PlayerCharacterId = pPlayerAction.CharacterId,
				ActionId = pPlayerAction.GameItem.Id,
			};

			var serviceRequest = new StartAction(
				request,
					response => OnStartActionSuccess(pPlayerAction),
					ShowErrorResponse,
					_parent.Get<IPlayerInventory>().CacheUpdateCallback);

			PepePlatformFacade.Instance().MakeRequest(serviceRequest);
		}
		/// <summary>
		/// Marks the action Rewarded and replaces its Rewards, which the PlayerAction constructor
		/// filled from the guaranteed and possible drops, with the drops the server actually
		/// returned; a task refresh for the character is requested before the event fires.
		/// </summary>
		private void OnClaimRewardSuccess(TProcessRecipeResponse response, PlayerAction playerAction)
		{
			playerAction.Status = EMissionActionStatus.Rewarded;

			playerAction.Rewards =
				response.ItemDrops.Select(s => new GIItemDropEntity(s)).ToList();
			_parent.Get<IPlayerInventory>().RequestCharacterTasks(playerAction.CharacterId);

			OnClaimPlayerActionReward?.Invoke(new MissionClaimRewardEvent
				{
					PlayerAction = playerAction,
					PlayerItems = response.ModifiedPlayerModelIds
				});


		}
		public override void ClaimPlayerActionReward(PlayerAction pPlayerAction, string recipeId)
		{
			// The inventory copy of the action is looked up again by player item id; if it is
			// missing or is not a PlayerItemAction, the call returns without sending anything or
			// raising an error.
			var playerAction = _parent.Get<IPlayerInventory>().GetItemByPlayerItemId
				(pPlayerAction.PlayerActionId) as Branevia.Pepe.Business.Gameplay.Inventory.PlayerItemAction;
			if (playerAction == null) return;
			var action = _parent.Get<Branevia.Pepe.Core.PepePlatform.Services.GameItem.BaseGameItemService>().GetGameItemById<GIAction>(
				playerAction.ItemId, Branevia.Pepe.Core.PepePlatform.Services.GameItem.GameItemType.Action);

			var r = new TClaimActionRecipeRequest
			{
				PlayerActionId = pPlayerAction.PlayerActionId,
				RecipeId = recipeId
			};

			// The success handler builds a new PlayerAction from the inventory item, so the
			// caller's pPlayerAction is left unchanged and subscribers receive the new instance in
			// the event.
			var processRecipe = new ProcessClaimActionRecipe(r,
					response => OnClaimRewardSuccess(response, new PlayerAction(playerAction, action)),
					ShowErrorResponse,
					_parent.Get<IPlayerInventory>().CacheUpdateCallback);

			PepePlatformFacade.Instance().MakeRequest(processRecipe);
		}

		/// <summary>
		/// Same lookup and success path as ClaimPlayerActionReward; only the request type differs,
		/// an instant claim with the given recipe id.
		/// </summary>
		public override void SpeedUpPlayerAction(PlayerAction pPlayerAction, string recipeId)
		{
			var playerAction = _parent.Get<IPlayerInventory>().GetItemByPlayerItemId
				(pPlayerAction.PlayerActionId) as Branevia.Pepe.Business.Gameplay.Inventory.PlayerItemAction;
			if (playerAction == null) return;
			var action = _parent.Get<Branevia.Pepe.Core.PepePlatform.Services.GameItem.BaseGameItemService>().GetGameItemById<GIAction>(
				playerAction.ItemId, Branevia.Pepe.Core.PepePlatform.Services.GameItem.GameItemType.Action);

			var r = new TInstantClaimActionRecipeRequest
			{
				PlayerActionId = pPlayerAction.PlayerActionId,
				RecipeId = recipeId
			};

			var processRecipe = new ProcessInstantClaimActionRecipe(r,
					response => OnClaimRewardSuccess(response, new PlayerAction(playerAction, action)),
					ShowErrorResponse,
					_parent.Get<IPlayerInventory>().CacheUpdateCallback);

			PepePlatformFacade.Instance().MakeRequest(processRecipe);
		}

	}
}
