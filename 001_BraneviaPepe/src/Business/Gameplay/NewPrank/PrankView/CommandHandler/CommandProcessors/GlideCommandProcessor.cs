/*
 * Parses a glide command and hands it to the follower component of the object being moved. That
 * component glides it from an origin object to a target object. The arguments are follower,
 * origin, target and time, then an optional delay and an optional "stay" flag. A missing object or
 * component throws its own not-found exception.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankView;
using Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankView.Commands;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CommandHandler.CommandProcessors
{
	public class GlideCommandProcessor :
		BaseCommandProcessor
	{
	    private const string    _glideNoReset = "stay";

        public GlideCommandProcessor(
			IPrankViewManager prankViewManager)
			: base(prankViewManager)
		{
		}

        private ISceneObject LoadSceneObject(
            string objectId,
            bool excludeHelpers)
        {
            ISceneObject obj = _prankViewManager.GetSceneObject(objectId, excludeHelpers);
            if (obj == null)
            {                
                throw new SceneObjectNotFoundException(
                    "[GlideCommandProcessor] Scene object was not found: " + objectId);
            }
            return obj;
        }

        private IFollowerComponent LoadFollowerObject(
            string objectId)
        {
            // The follower object is resolved with helpers excluded. The origin and target below
            // may be helpers.
            IFollowerComponent follower = LoadSceneObject(objectId, true).GetSceneComponentOfType<IFollowerComponent>();
            if (follower == null)
            {                
                throw new FollowerObjectNotFoundException(
                    "[GlideCommandProcessor] FollowerComponent was not found: " + objectId);
            }
            return follower;
        }
		
		protected override void ExecuteCommand(IList<string> args)
		{

			if (args.Count < 4 || args.Count > 6)
			{
				throw new InvalidCommandArgumentsException(
					"[GlideCommandProcessor] glide", args);
			}

            IFollowerComponent follower = LoadFollowerObject(args[0]);
            ISceneObject origin = LoadSceneObject(args[1], false);
            ISceneObject target = LoadSceneObject(args[2], false);
            
            // Unlike the optional delay, time is parsed strictly, so malformed time text throws a
            // FormatException.
            float time = float.Parse(args[3], System.Globalization.CultureInfo.InvariantCulture);

			// By default the delay is 1.0 and rotation is reset unless "stay" is given.
			float delay = 1.0f;
			bool resetRotation = true;
			
			
			if (args.Count > 4)
            {                
                // A numeric fifth argument is read as the delay; anything else is read as the
                // reset flag. Example: "glide a b c 2 stay" gives delay 1.0 and no reset, while
                // "glide a b c 2 0.5" gives delay 0.5 with reset.
                if (!float.TryParse(args[4], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out delay))
                {
                    delay = 1.0f;
                    resetRotation = string.Equals(args[4], _glideNoReset, System.StringComparison.OrdinalIgnoreCase) == false;
                }
            }

		    // A sixth argument sets the reset flag, overriding whatever the fifth argument set.
		    if (args.Count == 6)
            {
                resetRotation = string.Equals(args[5], _glideNoReset, System.StringComparison.OrdinalIgnoreCase) == false;
            }
				
			follower.GlidePosition(origin, target, time, resetRotation, delay);
		}
	}
}
