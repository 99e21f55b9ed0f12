/*
 * A message payload that carries the name of the tutorial marker that was activated.
 */
namespace Branevia.Pepe.Business.Gameplay.TutorialV2
{
    public struct TutorialMarkerActivatedMessage
    {
        public string ActivatedMarker;
    }
}
