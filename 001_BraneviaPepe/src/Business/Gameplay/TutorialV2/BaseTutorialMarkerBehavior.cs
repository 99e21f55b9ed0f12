/*
 * Base for tutorial marker behaviours whose Release destroys just this component.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2
{
    public abstract class BaseTutorialMarkerBehavior : MonoBehaviour
    {
        public virtual void Release()
        {
            Destroy(this);
        }
    }
}
