using Branevia.Pepe.Business.Gameplay.NewPrank.Maestro;
using Branevia.Pepe.Business.Loading;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Helpers;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Spawners;
using Branevia.Pepe.Common.Util.Animation;
using Branevia.Pepe.Core.Audio;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
    /// <summary>
    /// The battle's scenes: new_scene_prank_live, which every battle loads (SceneConfiguration's Pranking state:
    /// campaign stages, raids and revenges alike), and the background that a region's battles load (RegionSetup's
    /// PrankSceneName), which holds only art.
    /// </summary>
    public static partial class Scenes
    {
        private static void RegisterBattle()
        {
            SceneManager.RegisterScene("new_scene_prank_live", () => Build(scene =>
            {
                // The playback's scene object: the helpers' parent, where the characters of each team stand, and the
                // default parent of what the battle shows.
                GameObject maestro = scene.Root("Maestro", typeof(MaestroSceneObject), typeof(PepeSoundDispatcher), typeof(EventDispatcherComponent),
                    typeof(AnimationComponent), typeof(AnimationBuffer), typeof(MaestroCameraComponent));
                var maestroObject = maestro.GetComponent<MaestroSceneObject>();
                GameObject helpers = scene.Child(maestro, "Helpers");
                scene.Set(maestroObject, "_helpersParent", helpers);
                foreach (EHelper helper in new[] { EHelper.Attacker, EHelper.Defender, EHelper.DefenderFront, EHelper.Hidden, EHelper.Atk_Area_Stage, EHelper.Def_Area_Stage })
                {
                    scene.Child(helpers, helper.ToString(), typeof(BaseSceneObject), typeof(HelperComponent)).GetComponent<HelperComponent>().Type = helper;
                }

                scene.Set(maestroObject, "_attackerHelperSpawner", Spawner(scene, maestro, "Attackers", -1));
                scene.Set(maestroObject, "_defenderHelperSpawner", Spawner(scene, maestro, "Defenders", 1));
                scene.Set(maestroObject, "_defaultParentTransform", scene.Child(maestro, "Default").transform);
                scene.Root("Initialization", typeof(PrankMaestroInitialization)).GetComponent<PrankMaestroInitialization>().MaestroObject = maestroObject;
            }));
            SceneManager.RegisterScene("prank_city", () => Build(scene => { }));
        }

        /// <summary>
        /// What scene_ui shows of the battle. The loading screen (LOADING_01) plays its animation while it shows: each
        /// time its clip ends, the clip's event tells LoadingMessageDispatcher that the loading animation ended, which a
        /// battle that is ready waits for before it starts.
        /// </summary>
        private static void BattleViews(SceneContent scene, GameObject ui)
        {
            GameObject loading = scene.View(ui, "Loading", new[] { "LOADING_01" }, typeof(Animator), typeof(LoadingMessageDispatcher));
            var clip = new AnimationClip { name = "loading", length = 0.25f, wrapMode = WrapMode.Loop };
            clip.AddEvent(new AnimationEvent { functionName = "OnLoadingAnimationEnded", time = clip.length });
            loading.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { clip } };
        }

        /// <summary>A team's line: its characters stand between its first and last point.</summary>
        private static LineObjectSpawner Spawner(SceneContent scene, GameObject maestro, string name, float side)
        {
            GameObject line = scene.Child(maestro, name, typeof(LineObjectSpawner));
            var spawner = line.GetComponent<LineObjectSpawner>();
            scene.Set(spawner, "_first", scene.Child(line, "First").transform);
            scene.Set(spawner, "_last", scene.Child(line, "Last").transform);
            spawner.transform.Find("First").localPosition = new Vector3(side * 2f, 0f, -1f);
            spawner.transform.Find("Last").localPosition = new Vector3(side * 2f, 0f, 1f);
            return spawner;
        }
    }
}
