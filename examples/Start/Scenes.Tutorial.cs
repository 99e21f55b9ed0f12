using System.Collections.Generic;
using Branevia.Pepe.intro.scripts;
using UnityEngine;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>
        /// The intro: its animator and the actions that its acts call, with the list of the act each intro step plays
        /// (the first act plays for a step that the list doesn't name).
        /// </summary>
        private static void IntroScene(SceneContent scene)
        {
            GameObject intro = scene.Root("Intro", typeof(Animator), typeof(IntroTutorialActions));
            scene.Set(intro.GetComponent<IntroTutorialActions>(), "_stepToAct", new List<StepToAct> { new StepToAct { TutorialStep = "intro", IntroAct = "intro" } });
        }
    }
}
