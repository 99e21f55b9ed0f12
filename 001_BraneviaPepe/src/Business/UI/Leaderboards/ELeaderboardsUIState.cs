/*
 * Three league views, superior, own and inferior, and two leaderboard view model kinds.
 */
namespace Branevia.Pepe.Business.UI.Leaderboards
{
    public enum ELeaderboardsUIState
    {
        SuperiorLeague,
        MyLeague,
        InferiorLeague,
    }

    public enum ELeaderboardViewModelType
    {
        Base,
        InfoPopup
    }
}
