using Branevia.Pepe.Business.UI.Alliance;
using Branevia.Pepe.Business.UI.Chat;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>The alliance's chat, beside the joined alliance's activities (where the home screen's chat button leads a member);
        /// the create screen's lists of flags and palettes.</summary>
        private static void AllianceUi(SceneContent scene, GameObject ui)
        {
            GameObject create = ViewOf<AllianceCreateViewModel>(ui);
            foreach (var (list, item) in new[] { ("FlagSources", typeof(AllianceFlagViewModel)), ("FlagPalettes", typeof(AllianceFlagPaletteViewModel)) })
            {
                // One toggle on at a time in each list: its items' toggles are a group.
                ListOf(scene, create, list, item);
                Transform items = create.transform.Find(list);
                items.GetComponentInChildren<ManualFeedbackToggle>(true).group = items.gameObject.AddComponent<ToggleGroup>();
            }

            scene.View(ui, "AllianceChat", new[] { "ALLIANCE_JOINED_ACTIVITIES" }, typeof(AllianceChatViewModel));
        }
    }
}
