using System.Linq;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.EventLeaderboard;
using Branevia.Pepe.Business.UI.Goals;
using Branevia.Pepe.Business.UI.Inbox;
using Branevia.Pepe.Business.UI.Leaderboards;
using Branevia.Pepe.Business.UI.Leaderboards.Promotions;
using Branevia.Pepe.Common.MVVM;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    /// <summary>scene_ui's content of the goals, the inbox and the leaderboards beyond their screens' view models.</summary>
    public static partial class Scenes
    {
        /// <summary>
        /// The goals' tabs and lists of cards (daily goals, achievements, event quests) and the daily goals' header card, the inbox's content pane beside its
        /// list of rows and its close back to the home world (INBOX), and the leaderboards' tabs, the rows of the players
        /// after the podium and the rewards of the player's rank (LEADERBOARDS); each reward of a card, a message or the
        /// rank a reward's item; the leaderboard's info popup (LEADERBOARDS_INFO) with its league's rewards and its close; the league promotion popup (LEADERBOARDS_PROMOTION).
        /// </summary>
        private static void LeaderboardsAndInboxUi(SceneContent scene, GameObject ui)
        {
            GameObject goals = ViewOf<GoalsViewModel>(ui);
            // Its animator's change of data, whose end loads the tab's goals and title (AnimatorChangeDataDone); its tabs, each
            // a button to its state that starts that change.
            scene.AnimatorState(goals, "idle");
            scene.AnimatorState(goals, "change_data", onExit: "AnimatorChangeDataDone");
            foreach (string tab in new[] { "DAILY_GOALS", "ACHIEVEMENTS", "EVENT_QUESTS" })
            {
                GameObject button = scene.Child(goals, tab, typeof(RectTransform), typeof(PepeChangeStateComponent), typeof(Button));
                scene.Set(button.GetComponent<PepeChangeStateComponent>(), "_state", tab);
                button.GetComponent<Button>().onClick.AddListener(() => goals.GetComponent<Animator>().SetTrigger("change_data"));
            }

            foreach (var (list, card) in new[] { ("GoalsList", typeof(GoalsItemViewModel)), ("AchievementsList", typeof(GoalsItemViewModel)), ("EventQuestsList", typeof(EventQuestsItemViewModel)) })
            {
                ListOf(scene, goals, list, card);
                GameObject item = goals.transform.Find(list).GetChild(0).gameObject;
                ListOf(scene, item, "RewardsList", typeof(RewardViewModel));
                ClaimAnimator(scene, item);
            }

            // The daily goals' header card (their all-done goal) beside the lists, shown while the header is: a card's claim animator,
            // and the cooldown state of a header claimed, entered by the bool that it binds (InCooldown), which ends its claim.
            GameObject header = scene.Child(goals, "GoalHeader", typeof(RectTransform), typeof(ActiveBinding));
            scene.Set(header.GetComponent<ActiveBinding>(), "_bindingPropertyName", "IsGoalHeaderVisible");
            GameObject headerCard = scene.Child(header, "Card", typeof(RectTransform));
            scene.Serialized(headerCard.AddComponent<GoalsHeaderViewModel>(), 0);
            ListOf(scene, headerCard, "RewardsList", typeof(RewardViewModel));
            ClaimAnimator(scene, headerCard);
            scene.AnimatorState(headerCard, "Cooldown", onEnter: "OnEnterCooldownState");
            var cooldown = headerCard.AddComponent<AnimatorParameterBinding>();
            scene.Set(cooldown, "_bindingPropertyName", "InCooldown");
            scene.Set(cooldown, "_parameterName", "Cooldown");
            scene.Set(cooldown, "_parameterType", AnimatorParameterBinding.EParameterType.Boolean);

            PooledListOf(scene, ViewOf<InboxViewModel>(ui), "InboxItems", typeof(InboxScrollableBinding));
            CloseButton(scene, ViewOf<InboxViewModel>(ui));
            ListOf(scene, scene.View(ui, "InboxContent", new[] { "INBOX" }, typeof(InboxContentViewModel)), "ClaimableItems", typeof(RewardViewModel));

            ListOf(scene, scene.View(ui, "EventLeaderboardTabs", new[] { "LEADERBOARDS" }, typeof(EventLeaderboardTabGroupViewModel)),
                "EventLeaderboardTabs", typeof(EventLeaderboardTabItemViewModel));
            ListOf(scene, ViewOf<LeaderboardCompetitorsViewModel>(ui), "RemainingPlayerList", typeof(LeaderboardItemViewModel));
            ListOf(scene, ViewOf<CompetitiveLeaderboardViewModel>(ui).transform.Find("_rewardsItem").gameObject, "RewardsListBinding", typeof(RewardViewModel));
            // The leaderboard's info popup (LEADERBOARDS_INFO, which the leaderboard's info button opens with its league): the
            // leaderboard's view model of the info popup's kind, whose league's rewards are its list's cards, each reward an item,
            // and its close (CloseInfoPopup, which closes its layer).
            scene.Layer(ui, Popups, "LEADERBOARDS_INFO");
            GameObject info = scene.View(ui, "LeaderboardsInfo", new[] { "LEADERBOARDS_INFO" }, typeof(CompetitiveLeaderboardViewModel));
            scene.Set(info.GetComponent<CompetitiveLeaderboardViewModel>(), "_viewModelType", ELeaderboardViewModelType.InfoPopup);
            ListOf(scene, info, "RewardGroupsListBinding", typeof(LeaderboardRewardsItemViewModel));
            ListOf(scene, info.transform.Find("RewardGroupsListBinding").GetChild(0).gameObject, "RewardsListBinding", typeof(RewardViewModel));
            scene.Child(info, "CloseButton", typeof(RectTransform), typeof(Button)).GetComponent<Button>().onClick.AddListener(info.GetComponent<CompetitiveLeaderboardViewModel>().CloseInfoPopup);
            PromotionPopup(scene, ViewOf<LeaguePromotionViewModel>(ui));
        }

        /// <summary>
        /// The promotion popup's animator: its in, played as the popup shows, whose end reveals the reward, if any
        /// (OnPopupAnimationIn), and which leads to its idle, whose start brings the confirm button in where there is no
        /// reward (OnIdleAnimationStart); the confirm button's in and out, entered by the triggers of their names that the
        /// popup binds (Trigger...ConfirmAnimation). Its reward's list, shown while the popup has rewards (HasRewards).
        /// </summary>
        private static void PromotionPopup(SceneContent scene, GameObject popup)
        {
            foreach (string state in new[] { "in", "idle", "InConfirm", "OutConfirm" }) scene.AnimatorState(popup, state);
            RuntimeAnimatorController controller = popup.GetComponent<Animator>().runtimeAnimatorController;
            controller.exitTransitions["in"] = "idle";
            controller.animationClips[0].AddEvent(new AnimationEvent { functionName = "OnPopupAnimationIn", time = controller.animationClips[0].length });
            controller.animationClips[1].AddEvent(new AnimationEvent { functionName = "OnIdleAnimationStart", time = 0 });
            foreach (string confirm in new[] { "InConfirm", "OutConfirm" })
            {
                var trigger = popup.AddComponent<AnimatorParameterBinding>();
                scene.Set(trigger, "_bindingPropertyName", "Trigger" + confirm + "Animation");
                scene.Set(trigger, "_parameterName", confirm);
                scene.Set(trigger, "_parameterType", AnimatorParameterBinding.EParameterType.Trigger);
            }

            GameObject rewards = scene.Child(popup, "Rewards", typeof(RectTransform), typeof(ActiveBinding));
            scene.Set(rewards.GetComponent<ActiveBinding>(), "_bindingPropertyName", "HasRewards");
            ListOf(scene, rewards, "RewardsListBinding", typeof(RewardViewModel));
        }

        /// <summary>
        /// A card's animator: a state for each step of its claim (the default Normal, Claimable, Pressed, LoadNext), entered by
        /// the bool of its name that the card binds (its ...AnimParam; HasCard only chooses how LoadNext shows the next card).
        /// LoadNext's clip swaps the next quest in while the card is hidden (RefreshListOnInvisible) and ends the claim at its end
        /// (FinishAnimation).
        /// </summary>
        private static void ClaimAnimator(SceneContent scene, GameObject card)
        {
            foreach (string state in new[] { "Normal", "Claimable", "Pressed", "LoadNext" }) scene.AnimatorState(card, state);
            AnimationClip loadNext = card.GetComponent<Animator>().runtimeAnimatorController.animationClips.Last();
            loadNext.AddEvent(new AnimationEvent { functionName = "RefreshListOnInvisible", time = loadNext.length / 2 });
            loadNext.AddEvent(new AnimationEvent { functionName = "FinishAnimation", time = loadNext.length });
            foreach (string parameter in new[] { "Normal", "Claimable", "Pressed", "LoadNext", "HasCard" })
            {
                var binding = card.AddComponent<AnimatorParameterBinding>();
                scene.Set(binding, "_bindingPropertyName", parameter + "AnimParam");
                scene.Set(binding, "_parameterName", parameter);
                scene.Set(binding, "_parameterType", AnimatorParameterBinding.EParameterType.Boolean);
            }
        }
    }
}
