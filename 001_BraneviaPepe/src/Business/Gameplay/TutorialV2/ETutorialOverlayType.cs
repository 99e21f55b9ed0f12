/*
 * The overlay behind a tutorial: none at 0, grey, or transparent.
 */
namespace Branevia.Pepe.Business.Gameplay.TutorialV2
{
    public enum ETutorialOverlayType
    {
        NoOverlay,
        OverlayGrey,
        OverlayTransparent
    }
}
