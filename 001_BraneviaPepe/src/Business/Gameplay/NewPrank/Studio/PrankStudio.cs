/*
 * Sets up a prank scene driven from inspector fields. StartPrankStudio waits for asset bundles,
 * assets, region setup and static content in turn, and registers storage and audio services. It
 * then creates the prank view around the scene's MaestroSceneObject, builds a PrankModel from the
 * inspector team lists and announces both in PrankMaestroInitializationFinishedMessage. The view's
 * busy state sets IsPlayingPrank, which gates animator-controller swaps: a replacement requested
 * during a prank waits until the prank ends, and PrankStarting puts the original controller back
 * before a prank plays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.DataImport;
using Branevia.Pepe.Business.Gameplay.NewPrank.Maestro;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Spawners;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.FileManagement;
using Branevia.Pepe.Common.Util.Animation;
using Branevia.Pepe.Core.Audio;
using Branevia.Pepe.Core.Storage;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Studio
{
    public class PrankStudio : MonoBehaviour
    {
        #region EVENTS

        public event Action<bool> OnPrankStudioStateChange;

        #endregion

        #region EDITOR CONFIGURATION

        /// <summary>
        /// Chooses which model team attacks: true makes Team1, built from LeftTeam, the attacker
        /// and Team2 the defenders.
        /// </summary>
        public bool IsLeftTeamAttacking;
        public string RegionId;

        /// <summary>
        /// Index into the attacking team; an out-of-range value yields an empty SelectedAttacker.
        /// </summary>
        public int AttackerIndex;
        public string SelectedSkillId;

        /// <summary>
        /// One flag per defending-team position, matched by index.
        /// </summary>
        public List<bool> DefenderList;

        public List<string> LeftTeam;

        public List<string> RightTeam;

        #endregion

        /// <summary>
        /// Needs _prankModel, which exists only after StartPrankStudio finishes. An index at or
        /// past the team size returns an empty string.
        /// </summary>
        public string SelectedAttacker
        {
            get
            {
                var attackingTeam = IsLeftTeamAttacking ? _prankModel.Team1 : _prankModel.Team2;
                return attackingTeam.Count > AttackerIndex ? attackingTeam[AttackerIndex].UniqueId : string.Empty;
            }
        }

        public string[] SelectedDefenders
        {
            get
            {
                var defendingTeam = IsLeftTeamAttacking ? _prankModel.Team2 : _prankModel.Team1;
                // Keeps members whose index has a true flag; members past the end of DefenderList
                // are excluded, so flags [true, false] on a three-member team select only the
                // first.
                return defendingTeam.Where((x, i) => DefenderList.Count > i && DefenderList[i])
                    .Select(x => x.UniqueId).ToArray();
            }
        }
        
        private PrankModel _prankModel;
        private IPrankView _prankView;
        
        // hold reference to replaced animator for later restore 
        private bool _replacedAnimator;
        /// <summary>
        /// The original controller, captured on the first replacement and restored by PrankStarting
        /// or by a null replacement.
        /// </summary>
        private RuntimeAnimatorController _initialAnimatorController;
        /// <summary>
        /// The latest requested controller; it stays pending while a prank is playing.
        /// </summary>
        private RuntimeAnimatorController _replacementAnimatorController;

        /// <summary>
        /// Set once when AnimationBuffer has no _nextIndex field, after which the reset is skipped
        /// without notice.
        /// </summary>
        private bool _nextIndexErrorNotified;
        
        #region IPrankStudio IMPLEMENTATION

        public bool IsPlayingPrank { get; private set; }

        /// <summary>
        /// Re-lays out both spawners, stores every character's current transform as its follower
        /// default, then clears the stage. Does nothing before the model exists, and both spawners
        /// must be LineObjectSpawner or the casts throw.
        /// </summary>
        public void RefreshCharacterPositions()
        {
            if (_prankModel == null)
            {
                return;
            }

            #region refresh main scene object spawners

            var maestroSceneObject = FindObjectOfType<MaestroSceneObject>();
            ((LineObjectSpawner) maestroSceneObject.AttackerSpawner).UpdateObjects();
            ((LineObjectSpawner) maestroSceneObject.DefenderSpawner).UpdateObjects();

            #endregion

            
            #region refresh position that current scene objects are going to

            // set idle position of all character sprites
            for (var i = 0; i < _prankModel.Team1.Count; i++)
            {
                // Every character must already have a scene object with an IFollowerComponent in
                // the view, as results are used without checks.
                var sceneObject = _prankView.GetSceneObject(_prankModel.Team1[i].UniqueId);

                var followingComponent = sceneObject.GetSceneComponentOfType<IFollowerComponent>();
                var defaultHelper = followingComponent.GetDefaultHelper();
                defaultHelper.StoreTransformAsDefault();
            }

            for (var i = 0; i < _prankModel.Team2.Count; i++)
            {
                var sceneObject = _prankView.GetSceneObject(_prankModel.Team2[i].UniqueId);

                var followingComponent = sceneObject.GetSceneComponentOfType<IFollowerComponent>();
                var defaultHelper = followingComponent.GetDefaultHelper();
                defaultHelper.StoreTransformAsDefault();
            }
            
            #endregion
            
            ResetStage();
        }

        /// <summary>
        /// Notify Prank Studio that the prank is going to start (so it can restore the animator controller if needed)
        /// </summary>
        public void PrankStarting()
        {
            IsPlayingPrank = true;
            
            var maestroSceneObject = FindObjectOfType<MaestroSceneObject>();
            // Undoes any replacement controller so the prank runs on the scene's original one.
            if (_replacedAnimator)
            {
                _replacedAnimator = false;

                var animator = maestroSceneObject.GetComponent<Animator>();
                animator.runtimeAnimatorController = _initialAnimatorController;
            }

            var animationBuffer = maestroSceneObject.GetComponent<AnimationBuffer>();
            // Reaches AnimationBuffer's private _nextIndex by reflection so the idle sequence
            // restarts from index 0 for each prank; the field must accept an int.
            var nextIndex =
                typeof(AnimationBuffer).GetField("_nextIndex", System.Reflection.BindingFlags.NonPublic |
                                                               System.Reflection.BindingFlags.Instance);
            if (nextIndex == null)
            {
                if (!_nextIndexErrorNotified)
                {
                    _nextIndexErrorNotified = true;
                }
            }
            else
            {
                // reset next idle
                nextIndex.SetValue(animationBuffer, 0);
            }
        }

        #endregion

        #region MONO

        /// <summary>
        /// Invariant culture keeps number formatting and parsing independent of the device locale,
        /// so 1.5 is never written or read as 1,5.
        /// </summary>
        private void Awake()
        {
            // set default thread culture to invariant
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;

            // Unity plays no audio without an AudioListener, so one is added when the scene has
            // none.
            if (FindObjectOfType<AudioListener>() == null)
            {
                gameObject.AddComponent<AudioListener>();
            }
        }

        private void Start()
        {
            StartCoroutine(StartPrankStudio());
        }

        /// <summary>
        /// Replace current animator controller with the given one
        /// </summary>
        /// <param name="controller"></param>
        public void ReplaceAnimatorController(RuntimeAnimatorController controller)
        {
            // Stored even during a prank; the apply step then defers it until OnBusyStateChanged
            // reports the prank ended.
            _replacementAnimatorController = controller;

            ApplyReplacementAnimatorController();
        }

        /// <summary>
        /// Apply the current replacement animator controller
        /// </summary>
        private void ApplyReplacementAnimatorController()
        {
            // No swaps while a prank plays; OnBusyStateChanged reapplies afterwards.
            if (IsPlayingPrank)
            {
                return;
            }
            
            var maestroSceneObject = FindObjectOfType<MaestroSceneObject>();

            var animator = maestroSceneObject.GetComponent<Animator>();
            // Captures the original only on the first swap, so chained replacements never record
            // another replacement as the original.
            if (!_replacedAnimator)
            {
                _replacedAnimator = true;
                _initialAnimatorController = animator.runtimeAnimatorController;
            }

            // A null replacement restores the original controller.
            animator.runtimeAnimatorController = _replacementAnimatorController ?? _initialAnimatorController;
        }

        #endregion

        #region EDITOR METHODS

        /// <summary>
        /// Each name in LeftTeam or RightTeam becomes a character whose first two constructor
        /// arguments are that name; all characters share one stats and tags instance and have no
        /// skills.
        /// </summary>
        private PrankModel CreateMockPrankModel()
        {
            var team1 = new List<PrankCharacter>();
            var team2 = new List<PrankCharacter>();

            var mockStats = new PrankCharacterStats(100, 1f, 1f, 1f, 0, 0, 0, 0, 0, 0);
            var mockTags = new PrankCharacterTags();

            for (int i = 0; i < LeftTeam.Count; i++)
            {
                var character = new PrankCharacter(LeftTeam[i], LeftTeam[i], string.Empty, 0, 0, 0,
                    EPrankTeam.Team1, mockStats, mockTags, new PrankActiveSkill[0], new PrankPassiveSkill[0],
                    new List<string>());

                team1.Add(character);
            }

            for (int i = 0; i < RightTeam.Count; i++)
            {
                var character = new PrankCharacter(RightTeam[i], RightTeam[i], string.Empty, 0, 0, 0,
                    EPrankTeam.Team2, mockStats, mockTags, new PrankActiveSkill[0], new PrankPassiveSkill[0],
                    new List<string>());

                team2.Add(character);
            }

            var globalData = PrankDataProviderFactory.GetFactory().GetGlobalDataProvider();
            var skillData = PrankDataProviderFactory.GetFactory().GetSkillDataProvider();

            var model = new PrankModel(team1, team2, 0, RegionId, globalData, skillData);

            return model;
        }

        private void NotifyChangeState(bool value)
        {
            if (OnPrankStudioStateChange != null)
            {
                OnPrankStudioStateChange(value);
            }
        }

        /// <summary>
        /// IsPlayingPrank must be false before ApplyReplacementAnimatorController runs, or the
        /// pending swap would be skipped again.
        /// </summary>
        private void OnBusyStateChanged(bool busy)
        {
            NotifyChangeState(busy);
            IsPlayingPrank = busy;
            
            if (!busy)
            {
                ResetStage();
                
                // in some cases we delay the animation controller replacement
                // to allow the player to see the fight ends
                ApplyReplacementAnimatorController();
            }
        }

        /// <summary>
        /// Clears the view scene and selects no attacker and no defenders.
        /// </summary>
        private void ResetStage()
        {
            _prankView.ResetScene();
            _prankView.SetAttacker(string.Empty);
            _prankView.SetDefenders(new string[0]);
        }

        #endregion

        #region INITIALIZATION

        /// <summary>
        /// Each WaitUntil holds until the previous system reports ready, so later steps can rely on
        /// it.
        /// </summary>
        IEnumerator StartPrankStudio()
        {
            // load asset bundles
            AssetBundleLoadFacade.AssetLoader.Initialize();
            yield return new WaitUntil(() => AssetBundleLoadFacade.AssetLoader.IsInitialized);

            // load assets
            var assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
            yield return new WaitUntil(() => assetFacade.IsInitialized);

            // asset bundles
            Prank.Data.RegionSetup.Preload();
            yield return new WaitUntil(() => Prank.Data.RegionSetup.Instance != null);

            // load static content
            PepeStaticContentManager.Instance.Initialize();
            PepeStaticContentManager.Instance.UpdateStaticContent(string.Empty);
            yield return new WaitUntil(() => PepeStaticContentManager.Instance.IsUpToDate);

            // Initialize the OLD storage, needed to initialize the roulette. 
            IClientDataStorage storage = new ClientDataStorage();
            ServiceFactory.Instance.RegisterSingleton(storage);

            // initialize audio scheduler + their component (that is a singleton so can not register by interface)
            IAudioPlayerFacade audioFacade = new DoctorAudioPlayerFacade();
            IAudioScheduler audioScheduler = new AudioScheduler(audioFacade, 5f);
            // The scheduler wraps the audio facade and is registered both as IAudioScheduler and
            // as IAudioPlayerFacade, so callers resolving the facade go through the scheduler.
            ServiceFactory.Instance.RegisterSingleton(audioScheduler);
            ServiceFactory.Instance.RegisterSingleton<IAudioPlayerFacade>(audioScheduler);

            // initialize new prank facade
            var prankFacade = ServiceFactory.Instance.Resolve<NewPrankFacade>();
            // A MaestroSceneObject must exist in the scene for the view to be created.
            _prankView = PrankViewFactory.CreatePepePrankView(FindObjectOfType<MaestroSceneObject>());
            // Subscribed before any prank runs, so busy changes drive IsPlayingPrank from the
            // first prank on.
            _prankView.OnBusyStateChanged += OnBusyStateChanged;

            // initialize prank
            _prankModel = CreateMockPrankModel();
            
            prankFacade.PrankView = _prankView;
            // The model is not given to the facade; it reaches listeners, along with the view,
            // through the message below.
            prankFacade.PrankMaestro = null;

            // notify we're initialized
            var evt = new PrankMaestroInitializationFinishedMessage {PrankModel = _prankModel, PrankView = _prankView};
            MessageRouter.RaiseMessage(evt);
        }

        #endregion
    }
}
