/*
 * The nine pivot points of a 3 by 3 grid, row by row, from TopLeft at 0 to BottomRight at 8.
 */
namespace Branevia.Pepe.Business.Gameplay.TutorialV2
{
    public enum EPivotPresets
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
    }
}
