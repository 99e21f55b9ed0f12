/*
 * Anchor layouts: nine fixed points, TopLeft to BottomRight at 0 to 8, then stretch presets along
 * one edge or axis, ending with StretchAll at 16.
 */
namespace Branevia.Pepe.Business.Gameplay.TutorialV2
{
    public enum EAnchorPresets
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottonCenter,
        BottomRight,
        BottomStretch,
        VertStretchLeft,
        VertStretchRight,
        VertStretchCenter,
        HorStretchTop,
        HorStretchMiddle,
        HorStretchBottom,
        StretchAll
    }
}
