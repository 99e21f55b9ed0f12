using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.intro.scripts;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>
        /// The intro: its animator and the actions that its acts call, with the list of the act each intro step plays
        /// (the first act plays for a step that the list doesn't name). Its controller holds, after its default state's
        /// clip, the intro act's clip (named as its trigger), whose events advance the step and end the intro.
        /// </summary>
        private static void IntroScene(SceneContent scene)
        {
            GameObject intro = scene.Root("Intro", typeof(Animator), typeof(IntroTutorialActions));
            scene.Set(intro.GetComponent<IntroTutorialActions>(), "_stepToAct", new List<StepToAct> { new StepToAct { TutorialStep = "intro", IntroAct = "intro" } });
            var act = new AnimationClip { name = "intro", length = 3f };
            act.AddEvent(new AnimationEvent { functionName = "CheckNetworkConnectivityAndAdvanceStep", time = act.length });
            act.AddEvent(new AnimationEvent { functionName = "End", time = act.length });
            intro.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "idle", length = 1f, wrapMode = WrapMode.Loop }, act } };
        }

        /// <summary>
        /// The tutorial's overlay under its root: shown while a step enables it (EnableOverlay), a tap on it asks the
        /// tutorial to advance (TutorialOverlayView, through its interactable Selectable).
        /// </summary>
        private static void TutorialOverlay(SceneContent scene, GameObject tutorial)
        {
            GameObject overlay = scene.Child(tutorial, "Overlay", typeof(RectTransform), typeof(Selectable), typeof(TutorialOverlayView), typeof(ActiveBinding));
            scene.Set(overlay.GetComponent<ActiveBinding>(), "_bindingPropertyName", "EnableOverlay");
        }
    }
}
