/*
 * Placement of the tutorial character: NoCharacter is 0, and each other member pairs a screen side
 * with a character and, for some, a variant or distance.
 */
namespace Branevia.Pepe.Business.Gameplay.TutorialV2
{
    public enum ETutorialCharacterBehaviour
    {
        NoCharacter,
        LeftDaffy,
        LeftDaffy2,
        LeftDaffyFar,
        LeftBugs,
        LeftBugs2,
        LeftPorky,
        LeftPorky2,
        RightBugs,
        RightDaffy,
        RightPorky,
        RightBugsNear,
        LeftBugsNear
    }
}
