using Branevia.Pepe.Business.UI.Chat;
using UnityEngine;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>The alliance's chat, beside the joined alliance's activities (where the home screen's chat button leads a member).</summary>
        private static void AllianceUi(SceneContent scene, GameObject ui)
        {
            scene.View(ui, "AllianceChat", new[] { "ALLIANCE_JOINED_ACTIVITIES" }, typeof(AllianceChatViewModel));
        }
    }
}
