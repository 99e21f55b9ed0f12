/*
 * Makes scene objects follow helpers. The first argument names the followers, resolved with role
 * mapping. The second names the target helpers, resolved with the sender-prefix fallback. With one
 * target, every follower follows it. With several, followers and targets are paired by index. A
 * follower component is reused if one exists; otherwise a FollowerComponent is added to the
 * object's GameObject. If no followers or no targets are found, the command throws after the
 * pairing step.
 */
using System.Collections.Generic;
using Branevia.DataStructures;
using Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankView;
using Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankView.Commands;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CommandHandler.CommandProcessors
{
	public class FollowCommandProcessor : BaseCommandProcessor
	{
		public FollowCommandProcessor(IPrankViewManager prankViewManager) 
            : base(prankViewManager)
		{
		}

		protected override void ExecuteCommand(IList<string> args)
		{
			if (args.Count != 2)
			{
				throw new InvalidCommandArgumentsException(
					"[FollowCommandProcessor] follow", args);
			}

			PooledList<IHelperComponent> targetHelpers = PooledList<IHelperComponent>.Get();
			GetHelpers(args[1], targetHelpers);
			_prankViewManager.PrepareMultitargetHelper(args[0], args[1]);
			
			PooledList<ISceneObject> objectsToFollow = PooledList<ISceneObject>.Get();
			GetSceneObjects(args[0], true, objectsToFollow);

			if (targetHelpers.Count > 0)
			{
				if (targetHelpers.Count == 1)
				{
					for (int i = 0; i < objectsToFollow.Count; ++i)
					{
						Follow(objectsToFollow[i], targetHelpers[0]);
					}
				}
				else
				{
					// Example: with three followers and two helpers, follower 0 follows helper 0
					// and follower 1 follows helper 1. Follower 2 is left unchanged.
					for (int i = 0; i < objectsToFollow.Count && i < targetHelpers.Count; ++i)
					{
						Follow(objectsToFollow[i], targetHelpers[i]);
					}
				}
			}

			using (objectsToFollow)
			{
				using (targetHelpers)
				{
					if (objectsToFollow.Count <= 0)
					{
						throw new PrankViewException("[FollowCommandProcessor] " + args[0] + " helper follower not found.");
					}
					if (targetHelpers.Count <= 0)
					{
						throw new PrankViewException("[FollowCommandProcessor] " + args[1] + " helper not found.");
					}
				}
			}
		}

		/// <summary>
		/// The component is added only when none exists, so repeated follow commands reuse one
		/// follower per object.
		/// </summary>
		private static void Follow(ISceneObject sceneObject, IHelperComponent helper)
		{
			IFollowerComponent follower = sceneObject.GetSceneComponentOfType<IFollowerComponent>() ??
			                              sceneObject.GameObject.AddComponent<FollowerComponent>();
				follower.SetTargetHelper(helper);
		}
	}
}
