/*
 * Opens the configured deep link through DeepLinkManager when this object's collider is clicked,
 * with no tutorial check, unlike CityBuilderButton subclasses.
 */
using Branevia.Pepe.Business.Manager.DeepLink;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    public class CityBuilderDeeplinkButton : MonoBehaviour
    {
        public string Deeplink;

        private void OnMouseUpAsButton()
        {
            DeepLinkManager.Instance.OpenUri(Deeplink);
        }
    }
}
