using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.CityBuilding;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Characters;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Transition;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.CharacterMission;
using Branevia.Pepe.Business.UI.CharacterTasks;
using Branevia.Pepe.Business.UI.CharacterTazo;
using Branevia.Pepe.Business.UI.CityBuilding;
using Branevia.Pepe.Business.UI.CityBuilding.ProgressTooltip;
using Branevia.Pepe.Business.UI.CityPrizes;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Helpers;
using UnityEngine;

namespace Start
{
    /// <summary>What scene_city holds for building in the city: the editing of its buildings, their input, their sounds.</summary>
    public static partial class Scenes
    {
        /// <summary>The half width in cells of the city region's grid: a square around its bank that holds the houses' places.</summary>
        private const int CityRegionSize = 72;

        /// <summary>
        /// CityEdit beside the city's CityManager (it requires it), with its placement grid indicator (the four arrows
        /// that it places around a building's footprint); the city's region below it, which CityManager finds there
        /// until the region's own scene reports in (the grid's orientation is there when CityEdit starts); the player's
        /// characters, which CityCharactersManager spawns once the region reports in; the camera behind and above the
        /// pan pivot, looking down at the city; the city's touch input (taps, drags); the city's
        /// sounds, each an AudioSource named as the code asks for it (the placement's and the construction's), with
        /// the music and the ambience.
        /// </summary>
        private static void CityEditing(SceneContent scene, GameObject city, TouchCamera camera)
        {
            var edit = city.AddComponent<CityEdit>();
            GameObject indicator = scene.Child(city, "Indicator", typeof(MatrixIndicator));
            var arrows = new GameObject[4];
            for (int i = 0; i < arrows.Length; i++) arrows[i] = scene.Child(indicator, "Arrow" + i);
            scene.Set(indicator.GetComponent<MatrixIndicator>(), "_arrows", arrows);
            edit.Indicator = indicator;
            Region(scene, city);
            // The player's characters, which the city spawns in its region once that reports in, below their root.
            var characters = city.AddComponent<CityCharactersManager>();
            scene.Set(characters, "_spawnedCharacterRoot", scene.Child(city, "Characters").transform);
            scene.Set(characters, "_tutorialSpawnPoints", new TutorialSpawnPoint[0]);
            // The zoom arm at its full length (the curve's at zoom 1), where the camera's reset puts it back.
            camera.ZoomZCurve = AnimationCurve.Linear(0, -20, 1, -60);
            camera.ZoomObject.localPosition = new Vector3(0, 0, camera.ZoomZCurve.Evaluate(1));
            scene.Root("CityInput", typeof(CityInput));
            GameObject sounds = scene.Root("CitySounds", typeof(SoundManager));
            scene.Child(sounds, "sfx_placement", typeof(AudioSource));
            scene.Child(sounds, "sfx_constructdefault", typeof(AudioSource));
            scene.Set(sounds.GetComponent<SoundManager>(), "_bgmSource", scene.Child(sounds, "Music", typeof(AudioSource)).GetComponent<AudioSource>());
            scene.Set(sounds.GetComponent<SoundManager>(), "_ambienceSoundsTransform", scene.Child(sounds, "Ambience").transform);
        }

        /// <summary>
        /// The camera's flight between home and the city (scene_home_screen): the animator's state of each way, which
        /// its controller's trigger starts, and whose clip's events end the flight in the way's UI state and hand the
        /// input and the cameras over (EnableCityUI and HomeToCityFinished, EnableHomeUI and CityToHomeFinished).
        /// </summary>
        private static void HomeCityTransition(SceneContent scene)
        {
            GameObject transition = scene.Root("HomeScreenTransition", typeof(Animator), typeof(HomeScreenTransitionController));
            scene.Serialized(transition.GetComponent<HomeScreenTransitionController>(), 0);
            transition.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController
            {
                animationClips = new[] { new AnimationClip { name = "Idle" }, Flight("GoToCity", "EnableCityUI", "HomeToCityFinished"), Flight("GoToHome", "EnableHomeUI", "CityToHomeFinished") }
            };
        }

        private static AnimationClip Flight(string state, params string[] events)
        {
            var clip = new AnimationClip { name = state, length = 0.5f };
            foreach (string function in events) clip.AddEvent(new AnimationEvent { functionName = function, time = clip.length });
            return clip;
        }

        /// <summary>
        /// The task slots' panel over the city (scene_ui, CITY_BUILDER): the free and total action points, and its row of
        /// slots, one for each slot of the action points curve's highest level (five); a slot tapped goes to the character
        /// of its task, or shows the one hint bubble (the notification message view) at its root; a slot's change of task
        /// enters the state of its bound IsChangingTask, whose clip's end refreshes the slot (OnChangedData).
        /// </summary>
        private static void TaskSlotsUi(SceneContent scene, GameObject ui)
        {
            GameObject panel = scene.View(ui, "CharacterTaskManager", new[] { "CITY_BUILDER" }, typeof(CharacterTaskManagerViewModel));
            var message = scene.Child(panel, "NotificationMessage", typeof(RectTransform)).AddComponent<CharacterTaskNotificationMessageViewModel>();
            scene.Serialized(message, 0);
            scene.Set(message, "_findToonMessageLocalizationKey", "character_task_slot_empty_message");
            scene.Set(message, "_requiredLevelMessageLocalizationKey", "character_task_slot_locked_message");
            scene.Set(message, "_messageDurationInSeconds", 3f);
            GameObject row = panel.GetComponentInChildren<StaticViewModelsHelper>(true).gameObject;
            for (int i = 0; i < 5; i++)
            {
                GameObject slot = scene.Child(row, "Slot" + i, typeof(RectTransform), typeof(Animator));
                scene.Set(slot.AddComponent<CharacterTaskSlotViewModel>(), "_notificationViewModel", message);
                scene.Serialized(slot.GetComponent<CharacterTaskSlotViewModel>(), 0);
                slot.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController
                {
                    animationClips = new[] { new AnimationClip { name = "Idle" }, Flight("IsChangingTask", "OnChangedData") }
                };
                var changing = slot.AddComponent<AnimatorParameterBinding>();
                scene.Set(changing, "_bindingPropertyName", "IsChangingTask");
                scene.Set(changing, "_parameterName", "IsChangingTask");
                scene.Set(changing, "_parameterType", AnimatorParameterBinding.EParameterType.Boolean);
            }
        }

        /// <summary>
        /// The city's screens' parts that their code fills: on the task screen (CHARACTER_MISSIONS), each task row's rewards
        /// and the action points' icons of a start, a speed-up or a collect (ActionFeedbackItems); the selected building's
        /// residents (BUILDING_SELECTED), each a character card that a tap leads to; over the city, on a canvas of their own,
        /// the rewards of a task's claim that fly up from its character (CityPrizeGenericViewModel), each prize's clip ending
        /// as the gacha's prizes do, in the top bar (CollectHit) and put away (CollectAnimationFinished); the quest-progress
        /// toast at home and in the city, entered by its display bool, whose stay on screen (its fill and filled durations)
        /// leads to its out, whose end lets the queue run its next command (OnAnimationStateOut).
        /// </summary>
        private static void CityScreensUi(SceneContent scene, GameObject ui)
        {
            GameObject missions = ViewOf<CharacterMissionViewModel>(ui);
            ListOf(scene, missions.GetComponentInChildren<CharacterMissionItemViewModel>(true).gameObject, "RewardItems", typeof(SmallIconViewModel));
            ListOf(scene, missions, "ActionFeedbackItems", typeof(ActionFeedbackViewModel));
            ListOf(scene, ViewOf<BuildingSelectedViewModel>(ui), "ResidentCharacters", typeof(TappableCharacterTazoViewModel));
            GameObject prizes = scene.View(ui, "CityPrizes", new[] { "CITY_BUILDER" }, typeof(Canvas), typeof(CityPrizeGenericViewModel));
            foreach (string field in new[] { "_itemPrefab", "_rareItemPrefab", "_characterPiecePrefab" })
            {
                var prize = Resources.Load<GameObject>("blank/" + prizes.name + "/" + field);
                if (prize.GetComponent<CityPrizeGenericItemViewModel>() != null) continue;
                // Kept inactive: its pool's copies play their clip once fetched for a reward.
                prize.SetActive(false);
                var follow = prize.AddComponent<UIRewardFollowReference>();
                // A character's pieces show on no amount of the top bar.
                if (field == "_characterPiecePrefab") follow.Type = UIRewardType.Unknown;
                scene.Set(prize.AddComponent<CityPrizeGenericItemViewModel>(), "_rewardFollow", follow);
                scene.Serialized(prize.GetComponent<CityPrizeGenericItemViewModel>(), 0);
                prize.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { Flight("collect", "CollectHit", "CollectAnimationFinished") } };
            }

            GameObject toast = scene.View(ui, "ProgressTooltip", new[] { "HOME", "CITY_BUILDER" });
            var animator = toast.AddComponent<Animator>();
            scene.Set(toast.AddComponent<ProgressTooltipViewModel>(), "_animator", animator);
            scene.Serialized(toast.GetComponent<ProgressTooltipViewModel>(), 0);
            animator.runtimeAnimatorController = new RuntimeAnimatorController
            {
                animationClips = new[] { new AnimationClip { name = "Idle" }, new AnimationClip { name = "display", length = 3f }, Flight("out", "OnAnimationStateOut") }
            };
            animator.runtimeAnimatorController.exitTransitions["display"] = "out";
        }

        /// <summary>
        /// The city's region (region_city): its manager, the grid of its building cells, the ground that a touch's ray
        /// hits, and the points where its characters spawn (the default one and one in the open beside the bank).
        /// </summary>
        private static void Region(SceneContent scene, GameObject parent)
        {
            GameObject region = scene.Child(parent, "Region", typeof(MeshFilter), typeof(MeshRenderer), typeof(RegionManager));
            scene.Set(region.GetComponent<RegionManager>(), "_regionId", "region_city");
            var cells = new List<MatrixCoord>();
            for (int x = -CityRegionSize; x < CityRegionSize; x++)
                for (int z = -CityRegionSize; z < CityRegionSize; z++)
                    cells.Add(new MatrixCoord(x, z, CellState.Open));
            scene.Set(region.GetComponent<MatrixBase>(), "_matrix", cells.ToArray());
            GameObject ground = scene.Child(region, "Ground", typeof(BoxCollider));
            ground.layer = LayerMask.NameToLayer("Ground");
            ground.GetComponent<BoxCollider>().size = new Vector3(2 * CityRegionSize, 1, 2 * CityRegionSize);
            ground.GetComponent<BoxCollider>().center = new Vector3(0, -0.5f, 0);
            GameObject spawnPoints = scene.Child(region, "SpawnPoints");
            scene.Child(spawnPoints, "default");
            scene.Child(spawnPoints, "Spawn").transform.position = new Vector3(-10, 0, -10);
            region.GetComponent<RegionManager>().SpawnPointRoot = spawnPoints.transform;
        }
    }
}
