/*
 * Live-ops event for alliance crates. It turns the event's map of slot key to crate id into a map
 * of slot key to an already-built model, finding each model by id in a supplied list.
 * Merchandising, priority, id and name go to the base event, with -1 as the third base argument.
 */
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Base;
using global::Pepe.Client.Services.Transport.Data.Game.Config.Liveops.Event;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
	public class GIAllianceEvent : GILiveOpsEvent
	{
		public readonly Dictionary<int, GIModel> Rewards;
		public readonly string Description;

		public GIAllianceEvent(List<GIModel> items, TAllianceCrateLiveOpsEvent obj)
			: base(
			  obj.Merchandising,
			  obj.Priority,
			  -1,
			  obj.Id,
			  obj.Name)
		{
			Description = obj.Description ?? "activity description is null";

			Rewards = new Dictionary<int, GIModel>();

			// With no crate references, the reward map stays empty but is not null.
			if (obj.RewardCrateReferences == null)
			{
				return;
			}

			foreach (var entry in obj.RewardCrateReferences)
			{
				GIModel entity = null;
				// The linear search takes the first model whose id matches. References with no
				// matching model are left out of Rewards.
				for (int i = 0; i < items.Count; i++)
				{
					GIModel item = items[i];
					if (item.Id.Equals(entry.Value))
					{
						entity = item;
						break;
					}
				}

				if (entity != null)
				{
					// Example: a reference {1: "crate_a"} plus a model with id crate_a in items
					// gives Rewards[1] = that model.
					Rewards.Add(entry.Key, entity);
				}
			}
		}
	}
}
