/*
 * Shared base for mission services. ListActions raises OnListActions with a freshly created empty
 * action list. CallErrorDelegate packs an origin and an error code into a MissionErrorEvent for
 * OnError. Both are invoked through null-conditional calls, so nothing happens when no handler is
 * attached.
 */
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Mission;
using Branevia.Pepe.Core.PepePlatform.Mission.Errors;
using Branevia.Pepe.Core.PepePlatform.Services;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using UnityEngine;
using Logger = Branevia.Util.DebugLog;
using ELogCategory = Branevia.Util.ELogCategory;

namespace Branevia.Pepe.Core.PepePlatform.Mission
{
	public abstract class BaseMissionService : IMissionService
	{
		protected BaseMissionService(ClientServices pParent) : base(pParent)
		{
		}

		public override void ListActions()
		{
			var missions = new System.Collections.Generic.List<GIAction>();

			var e = new MissionListActionsEvent
			{
				Actions = missions
			};

			OnListActions?.Invoke(e);
		}
		protected void CallErrorDelegate(EMissionEventOrigin origin, EMissionErrors error)
		{
			var e = new MissionErrorEvent
			{
				Error = error,
				Source = origin
			};

			OnError?.Invoke(e);
		}
	}
}
