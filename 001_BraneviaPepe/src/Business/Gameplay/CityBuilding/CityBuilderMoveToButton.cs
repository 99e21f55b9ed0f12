/*
 * On a tutorial-gated press, raises an EventMoveTo message carrying the Target's world X and Z,
 * packed into a Vector2 as (x, z) with height dropped.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    public class CityBuilderMoveToButton : CityBuilderButton
    {
        public Transform Target;

        protected override void OnButtonPressed()
        {
            var evt = new EventMoveTo
            {
                position = new Vector2(Target.position.x, Target.position.z)
            };

            MessageRouter.RaiseMessage(evt);
        }
    }
}
