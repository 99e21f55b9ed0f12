/*
 * Where a tutorial arrow sits: NoArrow at 0, then four sides and four corners.
 */
namespace Branevia.Pepe.Business.Gameplay.TutorialV2
{
    public enum ETutorialArrowBehaviour
    {
        NoArrow,
        Bottom,
        Top,
        Left,
        Right,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }
}
