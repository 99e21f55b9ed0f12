/*
 * Moves the attacker object's GameObject toward a target or back to a stored position. The work
 * runs in a coroutine started through EventProxy, and the move happens after a one-frame yield.
 * The optional argument is either "back" or the name of a scene object. An absent argument, or a
 * name the ISceneView does not resolve, falls back to the DefenderFront helper. The attacker
 * object and the return position come from the view manager.
 */
using System.Collections;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankView.Commands;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Scene;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Helpers;
using UnityEngine;
using Branevia.Util;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CommandHandler.CommandProcessors
{
	public class LeapCommandProcessor : BaseCommandProcessor
	{
		readonly ISceneView     _sceneView;
        private const string    _backCommand = "back";
		
		public LeapCommandProcessor(
            ISceneView sceneView,
			IPrankViewManager prankViewManager)
			: base(prankViewManager)
		{
            _sceneView = sceneView;
		}

		protected override void ExecuteCommand(IList<string> args)
		{
			EventProxy.StartCoroutine(DelayedExecution(args));
		}
		
	    private IEnumerator DelayedExecution(IList<string> args)
		{
			if (args.Count > 1)
			{
				throw new InvalidCommandArgumentsException(
					"[LeapCommandProcessor] leap", args);
			}

			IHelperComponent attackerObject = _prankViewManager.GetSceneObject(
				EHelper.Attacker.ToString(), false).GetSceneComponentOfType<IHelperComponent>();

            bool leapBack = false;
            ISceneObject target = null;

		    if (args.Count > 0)
			{
                if (args[0] == _backCommand)
                {
                    leapBack = true;
                }
				else
				{
					target = _sceneView.GetSceneObject(args[0], false);
				}
			}

			if(target == null)
			{
                target = _sceneView.GetSceneObject(EHelper.DefenderFront.ToString(), false);
			}

			yield return null;

            if (leapBack)
            {
                LeapBack(attackerObject);
            }
            else
            {
                LeapToTarget(attackerObject, target);
            }
		}

        private void LeapToTarget(
            IHelperComponent attackerHelper,
            ISceneObject target)
        {
           
            int layer = attackerHelper.SceneObject.Layer;            
            GameObject owner = attackerHelper.SceneObject.GameObject;
            Vector3 originPosition = attackerHelper.SceneObject.RenderPosition;
            Vector3 targetPosition = target.RenderPosition;

            // The offset is measured between render positions but added to the transform position.
            // Any existing gap between the two on the moving object is therefore kept.
            Vector3 offset = targetPosition - originPosition;

            // On the defender scene layer the horizontal offset is mirrored. Example: an offset of
            // (2, 0, 0) becomes (-2, 0, 0).
            if (layer == PrankViewConstants.DefenderSceneLayer)
            {
                offset.x *= -1.0f;
            }           

			targetPosition = owner.transform.position + offset;
			owner.transform.position = targetPosition;
        }

        private void LeapBack(IHelperComponent attackerObject)
        {
            // Sets the position reported by GetAttackerPosition, not the position the object had
            // before the leap.
            attackerObject.SceneObject.GameObject.transform.position = _prankViewManager.GetAttackerPosition();
        }
	}
}
