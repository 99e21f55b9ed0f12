using System.Linq;
using Branevia.Pepe.Business.UI.EndMatch;
using Branevia.Pepe.Common.MVVM;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// The end of a battle in scene_ui: the end match screen's animation, which shows its buttons once the result is in
    /// (ShowButtons: END_MATCH_CAMPAIGN, END_MATCH_DAILY_CHALLENGES or END_MATCH_COMPETITIVE), and those buttons.
    /// </summary>
    public static partial class Scenes
    {
        private static readonly string[] EndMatchButtonStates = { "END_MATCH_CAMPAIGN", "END_MATCH_DAILY_CHALLENGES", "END_MATCH_COMPETITIVE" };

        private static void EndMatchUi(SceneContent scene, GameObject ui)
        {
            // The screen's animation: its result (a raid's trophies among it) once the battle's end is answered
            // (ResponseReceived), whose end tells the trophies shown (OnTrophyAnimationFinished) and shows the buttons. A
            // won crate's flight to the battle's camera (StartCrateAnimation) is not played: no stage of the battle's
            // scene holds a camera (IStageComponent, the stages' own, has no class).
            GameObject endMatch = ViewOf<EndMatchViewModel>(ui);
            scene.AnimatorState(endMatch, "in");
            scene.AnimatorState(endMatch, "ResponseReceived");
            AnimationClip result = endMatch.GetComponent<Animator>().runtimeAnimatorController.animationClips.Last();
            foreach (string method in new[] { "OnTrophyAnimationFinished", "ShowButtons" }) result.AddEvent(new AnimationEvent { functionName = method, time = result.length });
            var parameter = endMatch.AddComponent<AnimatorParameterBinding>();
            scene.Set(parameter, "_bindingPropertyName", "ResponseReceived");
            scene.Set(parameter, "_parameterName", "ResponseReceived");
            scene.Set(parameter, "_parameterType", AnimatorParameterBinding.EParameterType.Boolean);

            // Its buttons: the leave button back home, and the right one on to the screen that the battle came from
            // (a campaign's act, the daily challenges, the battle screen), after the game is home again.
            Transitions(scene, scene.View(ui, "EndMatchLeaveButton", EndMatchButtonStates, typeof(LeaveBattleButtonViewModel)), Transition(EndMatchButtonStates, ""));
            Transitions(scene, scene.View(ui, "EndMatchRightButton", EndMatchButtonStates, typeof(EndMatchRightButtonViewModel)),
                Transition(new[] { "END_MATCH_CAMPAIGN" }, "CAMPAIGN"), Transition(new[] { "END_MATCH_DAILY_CHALLENGES" }, "DAILY_CHALLENGES"),
                Transition(new[] { "END_MATCH_COMPETITIVE" }, "PRIZE_BATTLE"));
        }

        private static void Transitions(SceneContent scene, GameObject button, params LeaveBattleButtonViewModel.UIStateTransition[] transitions)
        {
            scene.Set(button.GetComponent<LeaveBattleButtonViewModel>(), "_uiStatesTransitions", transitions);
        }

        private static LeaveBattleButtonViewModel.UIStateTransition Transition(string[] from, string to)
        {
            return new LeaveBattleButtonViewModel.UIStateTransition { FromUIState = from, ToUIState = to };
        }
    }
}
