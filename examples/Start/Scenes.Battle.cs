using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Animation;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.AnimationToolNew.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Maestro;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Helpers;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Spawners;
using Branevia.Pepe.Business.Loading;
using Branevia.Pepe.Business.Manager.Audio;
using Branevia.Pepe.Business.UI.Bank;
using Branevia.Pepe.Business.UI.BattleLog;
using Branevia.Pepe.Business.UI.CharacterTazo;
using Branevia.Pepe.Business.UI.Gacha.Rewards;
using Branevia.Pepe.Business.UI.GameModes;
using Branevia.Pepe.Business.UI.GameModes.Campaign;
using Branevia.Pepe.Business.UI.GameModes.Campaign.Stage;
using Branevia.Pepe.Business.UI.NewPrank;
using Branevia.Pepe.Business.UI.NewPrank.TextFeedback;
using Branevia.Pepe.Business.UI.Prank;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util.Animation;
using Fenteria.Pepe.Common.MVVM;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
    /// <summary>
    /// The battle's scenes: new_scene_prank_live, which every battle loads (SceneConfiguration's Pranking state:
    /// campaign stages, raids and revenges alike), and the background that a region's battles load (RegionSetup's
    /// PrankSceneName), which holds only art; and what scene_ui holds for the way to a battle and for the battle.
    /// </summary>
    public static partial class Scenes
    {
        private static void RegisterBattle()
        {
            SceneManager.RegisterScene("new_scene_prank_live", () => Build(scene =>
            {
                // The playback's scene object: the helpers' parent, where the characters of each team stand, and the
                // default parent of what the battle shows; its sound dispatcher, event dispatcher and animation component come
                // with it, once (RequireComponent).
                GameObject maestro = scene.Root("Maestro", typeof(MaestroSceneObject), typeof(AnimationBuffer), typeof(MaestroCameraComponent), typeof(Animator));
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

                // Each skill's control clip, a blank placeholder that the maestro's animator (idle by default) plays as its buffer
                // names it: its event, at its end, sends the "damage" command, which shows the skill's hits (their texts and
                // bars, every feedback step's) as they land.
                var hit = new AnimationClip { name = "hit", length = 0.1f };
                hit.AddEvent(new AnimationEvent { functionName = "SendCommand", stringParameter = "damage", time = hit.length });
                maestro.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "idle", length = 1f, wrapMode = WrapMode.Loop }, hit } };
                foreach (SkillImplNew skill in Resources.LoadAll<SkillImplNew>("data/prank/skills")) skill.ControlClips = new List<AnimationClip> { hit };
            }));
            SceneManager.RegisterScene("prank_city", () => Build(scene => { }));
        }

        /// <summary>
        /// What scene_ui shows on the way to a battle and in it: the lists of the game modes, the campaign's acts and
        /// stages, and the set-attackers screen's characters and slots (each list an item below it that the list
        /// copies per element), the battle's skill buttons and character buttons (PRANK), and the loading screen. The
        /// loading screen (LOADING_01) plays its animation while it shows: each time its clip ends, the clip's event
        /// tells LoadingMessageDispatcher that the loading animation ended, which a battle that is ready waits for.
        /// </summary>
        private static void BattleViews(SceneContent scene, GameObject ui)
        {
            ListOf(scene, ViewOf<GameModesViewModel>(ui), "Campaigns", typeof(CampaignCardViewModel));
            ListOf(scene, ViewOf<CampaignCollectionViewModel>(ui), "Acts", typeof(ActButtonViewModel));
            ListOf(scene, ViewOf<CampaignActViewModel>(ui), "Stages", typeof(CampaignStageViewModel));
            // The battle screen's opponents, each a card of its crate and defenders (its info and attack buttons).
            ListOf(scene, ViewOf<BattleViewModel>(ui), "BankList", typeof(PrizeBattleItemViewModel));
            // The battle log's entries, each a row of the log's height.
            ListOf(scene, ViewOf<BattleLogViewModel>(ui), "DefenseLogList", typeof(BattleLogItemViewModel));
            ViewOf<BattleLogViewModel>(ui).GetComponentInChildren<BattleLogItemViewModel>(true).gameObject.AddComponent<UnityEngine.UI.LayoutElement>();
            // Each log row's characters, the attackers' and the defenders' (snapshots), and each stage card's defenders.
            GameObject logRow = ViewOf<BattleLogViewModel>(ui).GetComponentInChildren<BattleLogItemViewModel>(true).gameObject;
            ListOf(scene, logRow, "AttackerCharacterList", typeof(BattleLogItemTazoViewModel));
            ListOf(scene, logRow, "DefenderCharacterList", typeof(BattleLogItemTazoViewModel));
            ListOf(scene, ViewOf<CampaignActViewModel>(ui).GetComponentInChildren<CampaignStageViewModel>(true).gameObject, "Defenders", typeof(CharacterTazoViewModel));
            // The act's view listens for the act that an act button selects as it shows: it is shown before them.
            ViewOf<CampaignActViewModel>(ui).transform.SetSiblingIndex(ViewOf<CampaignCollectionViewModel>(ui).transform.GetSiblingIndex());

            // The set-attackers screen's view model is internal to the game: found by its name.
            Component attackers = ui.GetComponentsInChildren<ViewModel>(true).First(v => v.GetType().Name == "SetAttackerPrankViewModel");
            GameObject setAttackers = attackers.gameObject;
            scene.Set(attackers, "_attackerEntries", Slots<AttackerButtonViewModel>(scene, setAttackers, "Attacker"));
            scene.Set(attackers, "_defenderEntries", Slots<DefenderButtonViewModel>(scene, setAttackers, "Defender"));
            CharacterList(scene, setAttackers);
            // The screen's entry: once its clip has played, the state's script calls AnimatorInFinished, which fills the
            // defenders' slots and the attackers' with the team kept from the last battle.
            scene.AnimatorState(setAttackers, "in", onExit: "AnimatorInFinished");

            ListOf(scene, scene.View(ui, "PrankActions", new[] { "PRANK" }, typeof(PrankActionsViewModel)), "PrankSkills", typeof(PrankActionsItemViewModel));
            GameObject characterButtons = scene.View(ui, "PrankCharacterButtons", new[] { "PRANK" }, typeof(PrankCharacterButtonViewModel));
            scene.Set(characterButtons.GetComponent<PrankCharacterButtonViewModel>(), "_prankCharacterButtonItemPrefab", Prefab<PrankCharacterButtonItemViewModel>(scene, characterButtons));
            PrankFeedbackViews(scene, ui);

            GameObject loading = scene.View(ui, "Loading", new[] { "LOADING_01" }, typeof(Animator), typeof(LoadingMessageDispatcher));
            var clip = new AnimationClip { name = "loading", length = 0.25f, wrapMode = WrapMode.Loop };
            clip.AddEvent(new AnimationEvent { functionName = "OnLoadingAnimationEnded", time = clip.length });
            loading.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { clip } };
        }

        /// <summary>
        /// PRANK's views of the messages that the battle's view raises (PepeUIView): each fighter's status bar, a copy
        /// of its prefab (health and its pips, action timer, buffs, the pings of its animator); the damage and status
        /// effect texts, each fighter's a copy of its prefab, each text one of its style's, which its clip's end
        /// (state End) takes away; the portraits of the turn's attacker and defender; and the speed and auto battle
        /// buttons, whose auto battle click the battle's input waits for.
        /// </summary>
        private static void PrankFeedbackViews(SceneContent scene, GameObject ui)
        {
            var bars = scene.View(ui, "PrankStatusBars", new[] { "PRANK" }, typeof(PrankStatusBarViewModel)).GetComponent<PrankStatusBarViewModel>();
            var bar = Prefab<CharacterStatusBarViewModel>(scene, bars.gameObject);
            Pips(scene, bar.gameObject, "_healthPip");
            // The buff stack's template stays hidden: its copies show the buffs.
            bar.GetComponentInChildren<CharacterBuffStackItem>(true).gameObject.SetActive(false);
            foreach (string state in new[] { "idle", "action_timer_ping", "status_effect_ping" }) scene.AnimatorState(bar.gameObject, state);
            scene.Set(bars, "_statusBarPrefab", bar);

            var texts = scene.View(ui, "PrankTextFeedback", new[] { "PRANK" }, typeof(PrankTextFeedbackViewModel)).GetComponent<PrankTextFeedbackViewModel>();
            scene.Set(texts, "_feedbackPrefab", Prefab<CharacterTextFeedbackViewModel>(scene, texts.gameObject));
            foreach (string style in new[] { "_damageFeedbackPrefab", "_healFeedbackPrefab", "_singleLineNeutralFeedbackPrefab", "_doubleLineNeutralFeedbackPrefab" })
            {
                var text = Prefab<PrankTextFeedback>(scene, texts.gameObject, style);
                scene.AnimatorState(text.gameObject, "show");
                scene.AnimatorState(text.gameObject, "End");
                RuntimeAnimatorController controller = text.GetComponent<Animator>().runtimeAnimatorController;
                controller.exitTransitions["show"] = "End";
                controller.stateBehaviours["End"] = new StateMachineBehaviour[] { ScriptableObject.CreateInstance<StateMachineEventDispatcher>() };
                scene.Set(texts, style, text);
            }

            var archetypes = ScriptableObject.CreateInstance<ArchetypeIconSetup>();
            scene.Set(archetypes, "_archetypeIconMap", new[] { ECharacterArchetype.Attacker, ECharacterArchetype.Defender, ECharacterArchetype.Support }
                .Select(a => new ArchetypeIconSetup.TagIconPair { Archetype = a, Icon = "icon_archetype_" + a.ToString().ToLowerInvariant() }).ToList());
            foreach (Type avatar in new[] { typeof(PrankAttackerAvatarViewModel), typeof(PrankDefenderAvatarViewModel) })
            {
                GameObject portrait = scene.View(ui, avatar.Name, new[] { "PRANK" }, avatar);
                Pips(scene, portrait, "_hpPip");
                scene.Set(portrait.GetComponent(avatar), "_archetypeIconSetup", archetypes);
            }

            var speed = scene.View(ui, "PrankFastForward", new[] { "PRANK" }, typeof(PrankFastForwardViewModel)).GetComponent<PrankFastForwardViewModel>();
            // x1 and x2, each with the mixer's snapshot of its name (no mixer here).
            scene.Set(speed, "_fastForwardTimeScales", new[] { 1f, 2f });
            scene.Set(speed.GetComponentInChildren<PrankFastForwardSoundController>(true), "_prankFastForwardsAudioData",
                new[] { new PrankFastForwardAudioData { SnapshotName = "Snapshot" }, new PrankFastForwardAudioData { SnapshotName = "FastForward" } });
        }

        /// <summary>A health bar's pip, whose copies the view adds beside it: in a row of its own.</summary>
        private static void Pips(SceneContent scene, GameObject view, string pip)
        {
            view.transform.Find(pip).SetParent(scene.Child(view, "HealthPips", typeof(RectTransform)).transform, false);
        }

        private static GameObject ViewOf<T>(GameObject ui) where T : Component
        {
            return ui.GetComponentInChildren<T>(true).gameObject;
        }

        /// <summary>
        /// The list of the player's characters that a team's screen picks from (the attackers', the defenders'), and
        /// beside it the dropdown of its order (FilterViewModel): its options, and the order that BankFacade keeps, which a
        /// choice sets (DropDownOptionBinding of the view model's Get/SetCurrentSortingOption) and the list follows.
        /// </summary>
        private static void CharacterList(SceneContent scene, GameObject screen)
        {
            GameObject characters = scene.Child(screen, "Characters", typeof(RectTransform));
            scene.Serialized(characters.AddComponent<SetDefenderCharactersViewModel>(), 0);
            ListOf(scene, characters, "CharactersList", typeof(SetCharacterItemViewModel));
            GameObject filter = scene.Child(screen, "Filter", typeof(RectTransform), typeof(FilterViewModel), typeof(UnityEngine.UI.Dropdown), typeof(DropDownContentBinding), typeof(DropDownOptionBinding));
            scene.Set(filter.GetComponent<DropDownContentBinding>(), "_bindingPropertyName", "SortingOptions");
            scene.Set(filter.GetComponent<DropDownOptionBinding>(), "_bindingPropertyName", "CurrentSortingOption");
        }

        /// <summary>The list that the view model's property fills; its item holds the item's view model.</summary>
        private static void ListOf(SceneContent scene, GameObject view, string property, Type item)
        {
            var list = scene.Child(view, property, typeof(RectTransform), typeof(CollectionBinding)).GetComponent<CollectionBinding>();
            scene.Set(list, "_bindingPropertyName", property);
            list.ItemPrefab = scene.Child(list.gameObject, "Item", typeof(RectTransform));
            scene.Serialized(list.ItemPrefab.AddComponent(item), 0);
        }

        /// <summary>A prefab of a UI item that the view model makes copies of: kept below the view, out of the scene's play.</summary>
        private static T Prefab<T>(SceneContent scene, GameObject view, string name = null) where T : Component
        {
            GameObject prefabs = view.transform.Find("Prefabs")?.gameObject ?? scene.Child(view, "Prefabs");
            prefabs.SetActive(false);
            var prefab = scene.Child(prefabs, name ?? typeof(T).Name, typeof(RectTransform)).AddComponent<T>();
            scene.Serialized(prefab, 0);
            return prefab;
        }

        /// <summary>The slots of a team on the set-attackers screen, as many as a team holds at most (the battle configuration's).</summary>
        private static T[] Slots<T>(SceneContent scene, GameObject view, string name) where T : Component
        {
            var slots = new T[3];
            for (int i = 0; i < slots.Length; i++)
            {
                slots[i] = scene.Child(view, name + i, typeof(RectTransform)).AddComponent<T>();
                scene.Serialized(slots[i], 0);
            }

            return slots;
        }

        /// <summary>A team's line: its characters stand between its first and last point.</summary>
        private static LineObjectSpawner Spawner(SceneContent scene, GameObject maestro, string name, float side)
        {
            var spawner = scene.Child(maestro, name, typeof(LineObjectSpawner)).GetComponent<LineObjectSpawner>();
            Transform first = scene.Child(spawner.gameObject, "First").transform, last = scene.Child(spawner.gameObject, "Last").transform;
            first.localPosition = new Vector3(side * 2f, 0f, -1f);
            last.localPosition = new Vector3(side * 2f, 0f, 1f);
            scene.Set(spawner, "_first", first);
            scene.Set(spawner, "_last", last);
            return spawner;
        }
    }
}
