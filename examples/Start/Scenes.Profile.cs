using Branevia.Pepe.Business.UI.PlayerProfile;
using UnityEngine;

namespace Start
{
    /// <summary>scene_ui's content of the player's profile beyond its screens' view models.</summary>
    public static partial class Scenes
    {
        /// <summary>The titles' popup's rows (PLAYER_TITLES), one per title the player holds.</summary>
        private static void ProfileUi(SceneContent scene, GameObject ui)
        {
            ListOf(scene, ViewOf<PlayerTitlesViewModel>(ui), "Items", typeof(PlayerTitleItemViewModel));
        }
    }
}
