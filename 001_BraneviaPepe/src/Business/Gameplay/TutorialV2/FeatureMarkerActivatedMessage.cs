/*
 * A message payload that carries only the name of the feature marker that was activated.
 */
namespace Branevia.Pepe.Business.Gameplay.TutorialV2
{
    public struct FeatureMarkerActivatedMessage
    {
        public string Marker;
    }
}
