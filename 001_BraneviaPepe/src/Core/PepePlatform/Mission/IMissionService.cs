/*
 * Abstract contract for mission services that report results through public Action fields rather
 * than return values. Callers invoke ListActions, StartAction, ClaimPlayerActionReward or
 * SpeedUpPlayerAction, then receive outcomes on the matching delegate; each subclass chooses which
 * delegates it fires. Because the delegates are public fields, any holder can replace them or
 * multicast them with +=.
 */
using System;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Events;

namespace Branevia.Pepe.Core.PepePlatform.Mission
{
	public abstract class IMissionService : IClientSubService
	{
		public Action<MissionListActionsEvent> OnListActions;
		public Action<MissionListDrawnActionsEvent> OnListDrawnActions;
		public Action<MissionListPlayerActionsEvent> OnListPlayerActions;
		public Action<MissionReadActionEvent> OnReadAction;
		public Action<MissionReadPlayerActionEvent> OnReadPlayerAction;
		public Action<MissionSpeedUpEvent> OnSpeedUp;
		public Action<MissionClaimRewardEvent> OnClaimPlayerActionReward;
		public Action<MissionStartActionEvent> OnStartAction;
		public Action<MissionErrorEvent> OnError;

		public abstract void ListActions();
		public abstract void StartAction(PlayerAction pPlayerAction);
		public abstract void ClaimPlayerActionReward(PlayerAction pPlayerAction, string recipeId);
		public abstract void SpeedUpPlayerAction(PlayerAction pPlayerAction, string recipeId);


		protected IMissionService(ClientServices pParent) : base(pParent)
		{
		}
	}
}
