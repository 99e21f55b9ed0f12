/*
 * Base for clickable city objects: Unity calls OnMouseUpAsButton when press and release land on
 * the same collider, and subclasses act only once the tutorial is completed.
 */
using Frictionless;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    public abstract class CityBuilderButton : MonoBehaviour
    {
        private void OnMouseUpAsButton()
        {
            if (ServiceFactory.Instance.Resolve<TutorialFacade>().IsTutorialCompleted())
            {
                OnButtonPressed();
            }
        }

        protected abstract void OnButtonPressed();
    }
}
