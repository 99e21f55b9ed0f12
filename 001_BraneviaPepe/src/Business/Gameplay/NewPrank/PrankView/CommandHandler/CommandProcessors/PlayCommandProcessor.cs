/*
 * Plays an animation state, via the view manager's PlayAnimation, on every scene object that
 * matches an entity name after role mapping. The arguments are entity and state, followed by flags
 * in any order. "noblend" turns off blending. "multi" first prepares the multitarget helper
 * between that entity and the defender helper. Extra arguments that match neither flag are
 * ignored.
 */
using System;
using System.Collections.Generic;
using Branevia.DataStructures;
using Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankView.Commands;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Helpers;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CommandHandler.CommandProcessors
{
	public class PlayCommandProcessor : BaseCommandProcessor
	{
		private const string _noblendAnimationArgument = "noblend";
		private const string _prepareMultitargetArgument = "multi";
		
		public PlayCommandProcessor(IPrankViewManager viewManager)
			: base(viewManager)
		{
		}
		
		protected override void ExecuteCommand(IList<string> args)
		{
			if (args.Count < 2)
			{
				throw new InvalidCommandArgumentsException(
					"[PlayCommandProcessor] play", args);
			}
			
			string entity = args[0];
			string entityState = args[1];
			
			bool disableBlend = false;
			bool prepareMultitarget = false;
			
			// Flag checks start at index 2 and ignore case. Example: "play attacker attack noblend
			// multi" sets both flags.
			for (int i = 2; i < args.Count; ++i)
			{
				if (string.Equals(args[i], _noblendAnimationArgument, System.StringComparison.OrdinalIgnoreCase))
				{
					disableBlend = true;
				}
				if (string.Equals(args[i], _prepareMultitargetArgument, System.StringComparison.OrdinalIgnoreCase))
				{
					prepareMultitarget = true;
				}
			}

			PlayCommand(entity, entityState, disableBlend, prepareMultitarget);
		}
		
		private void PlayCommand(
			string entity,
			string entityState,
			bool disableBlend,
			bool prepareMultitarget)
		{
			// Every entity except the defender name, compared case-insensitively, counts as the
			// attacker side. Example: "play Defender hit" passes false, while "play camera idle"
			// passes true.
			bool attacker = !string.Equals(entity, EHelper.Defender.ToString(), StringComparison.InvariantCultureIgnoreCase);
			if (prepareMultitarget)
			{
				_prankViewManager.PrepareMultitargetHelper(entity, EHelper.Defender.ToString());
			}
			
			using (PooledList<ISceneObject> sceneObjects = PooledList<ISceneObject>.Get())
			{
				GetSceneObjects(entity, true, sceneObjects);
				for (int i = 0; i < sceneObjects.Count; ++i)
				{
					_prankViewManager.PlayAnimation(sceneObjects[i], entityState, !disableBlend, attacker);
				}
			}
		}
	}
}
