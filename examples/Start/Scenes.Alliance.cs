using Branevia.Pepe.Business.UI.Alliance;
using Branevia.Pepe.Business.UI.Alliance.Joined;
using Branevia.Pepe.Business.UI.Chat;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>The alliance's chat with its messages' rows, beside the joined alliance's activities (where the home screen's chat button leads a member);
        /// the create screen's lists of flags and palettes; the recommended alliances' cards, each with its join; the search's
        /// rows and, beside them, the details of the row selected with its join; the joined alliance's activities' cards; the
        /// error popup's close button, which closes the popups' layer, and its texts' keys; the created/joined popup's line's keys.</summary>
        private static void AllianceUi(SceneContent scene, GameObject ui)
        {
            GameObject create = ViewOf<AllianceCreateViewModel>(ui), search = ViewOf<AllianceSearchViewModel>(ui);
            foreach (var (view, list, item) in new[]
            {
                (create, "FlagSources", typeof(AllianceFlagViewModel)), (create, "FlagPalettes", typeof(AllianceFlagPaletteViewModel)),
                (search, "SearchAllianceList", typeof(AllianceSearchRowViewModel))
            })
            {
                // One toggle on at a time in each list: its items' toggles are a group.
                ListOf(scene, view, list, item);
                Transform items = view.transform.Find(list);
                items.GetComponentInChildren<ManualFeedbackToggle>(true).group = items.gameObject.AddComponent<ToggleGroup>();
            }

            scene.Serialized(scene.Child(search, "Details", typeof(RectTransform)).AddComponent<AllianceSearchDetailsViewModel>(), 0);
            ListOf(scene, ViewOf<AllianceRecommendedViewModel>(ui), "RecommendedAlliancesList", typeof(AllianceSearchResultBaseViewModel));
            GameObject activities = ViewOf<JoinedAllianceActivitiesViewModel>(ui);
            ListOf(scene, activities, "Activities", typeof(AllianceActivityViewModel));
            // An alliance crate's card ranks the members by their points, each row leading to the member's profile.
            ListOf(scene, activities.GetComponentInChildren<AllianceCrateActivityViewModel>(true).gameObject, "Ranking", typeof(JoinedAllianceActivityRankingEntryViewModel));
            LayerCloseButton(scene, ViewOf<AllianceErrorPopupViewModel>(ui), Popups);
            var error = ui.GetComponentInChildren<AllianceErrorPopupViewModel>(true);
            // The error popup's title and message keys of the errors that reach it (the header's screens: a create, a join).
            foreach (var (field, key) in new[]
            {
                ("_errorFallback", "alliance_error"), ("_allianceNotAvailable", "alliance_not_available"),
                ("_allianceIsFull", "alliance_is_full"), ("_playerBelowMinLevel", "alliance_player_below_min_level")
            })
            {
                scene.Set(error, field + "HeaderLocKey", key + "_title");
                scene.Set(error, field + "MsgLocKey", key + "_message");
            }
            var createdJoined = ui.GetComponentInChildren<AllianceCreatedJoinedPopupViewModel>(true);
            scene.Set(createdJoined, "_allianceCreatedLocKey", "alliance_created");
            scene.Set(createdJoined, "_allianceJoinedLocKey", "alliance_joined");

            GameObject chat = scene.View(ui, "AllianceChat", new[] { "ALLIANCE_JOINED_ACTIVITIES" }, typeof(AllianceChatViewModel));
            // Its messages, a row each in the scroll view's content, made from the row below it (kept inactive by the binding).
            GameObject rows = scene.Child(chat, "ChatMessages", typeof(RectTransform), typeof(ScrollRect));
            rows.GetComponent<ScrollRect>().content = scene.Child(rows, "Content", typeof(RectTransform)).GetComponent<RectTransform>();
            var messages = rows.AddComponent<NonOptimizedChatMessagesBinding>();
            scene.Set(messages, "_bindingPropertyName", "ChatMessages");
            messages.ChatPrefab = scene.Child(rows, "Row", typeof(RectTransform)).AddComponent<ChatMessageViewModel>();
            scene.Serialized(messages.ChatPrefab, 0);
        }
    }
}
