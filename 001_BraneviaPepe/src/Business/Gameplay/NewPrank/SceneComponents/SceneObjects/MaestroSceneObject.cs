/*
 * Sets up the prank scene once the playback engine announces it is ready. Awake publishes this
 * object as Instance and listens for the maestro's initialization message. Only the first such
 * message starts a coroutine that runs in a fixed order: wait for blocking asset downloads,
 * register helper and stage objects with the view, set the region, load status VFX, load both
 * teams, reset the scene and start the battle. Each sub-step is driven by calling MoveNext and
 * yielding null, so every inner step takes exactly one frame and any value the inner routine
 * yields is discarded.
 */
using System.Collections;
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Maestro;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Spawners;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Vfx;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Common.AssetFileSystem;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Util.Animation;
using Branevia.Pepe.Core.Audio;
using Frictionless;
using JetBrains.Annotations;
using Pepe.Client.Services.Common.Thrift.SharedGameData;
using Pepe.Client.Services.Common.Thrift.SharedPepeData;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects
{
    /// <summary>
    /// This class is the facade object used by views to interact with the playback engine
    /// </summary>
    [RequireComponent(typeof (PepeSoundDispatcher),
        typeof(EventDispatcherComponent),
        typeof(AnimationComponent))]
    public class MaestroSceneObject : BaseSceneObject
    {
        #region Unity Settings

        [SerializeField, UsedImplicitly]
        private GameObject _helpersParent;

        [SerializeField, UsedImplicitly]
        private LineObjectSpawner _attackerHelperSpawner;

        [SerializeField, UsedImplicitly]
        private LineObjectSpawner _defenderHelperSpawner;

        [SerializeField, UsedImplicitly]
        private Transform _defaultParentTransform;

        #endregion

        #region Private Variables

        /// <summary>
        /// Set by the first initialization message so later messages are ignored.
        /// </summary>
        private bool _initialized;
        private IAnimationBuffer _buffer;
        private PrankMaestro _prankMaestro;

        #endregion

        /// <summary>
        /// The time in seconds it takes to fade out all non-selected targets
        /// </summary>
        public float SelectedTargetFadeTime = 0.2f;
        public float PingTargetDelayBeforePrank = 0.1f;

        #region Public Properties

        /// <summary>
        /// Set in Awake, so it holds whichever instance ran Awake last.
        /// </summary>
        public static MaestroSceneObject Instance { get; private set; }

        public Transform DefaultParentTransform
        {
            get { return _defaultParentTransform; }
        }

        public ISceneObjectSpawner AttackerSpawner
        {
            get { return _attackerHelperSpawner; }
        }

        public ISceneObjectSpawner DefenderSpawner
        {
            get { return _defenderHelperSpawner; }
        }

        public GameObject HelpersParent
        {
            get { return _helpersParent; }
        }

        #endregion

        #region Api

        public IAnimationBuffer GetAnimationBuffer()
        {
            // Looks up the buffer once and then reuses the cached reference.
            return _buffer ?? (_buffer = GetComponent<IAnimationBuffer>());
        }

        #endregion

        #region Unity Events

        [UsedImplicitly]
        private void Awake()
        {
            Instance = this;

            // Added in Awake and removed in OnDestroy, so the listener stays active even while the
            // object is disabled.
            MessageRouter.AddListener<PrankMaestroInitializationFinishedMessage>(OnMaestroInitializationFinished);
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            MessageRouter.RemoveListener<PrankMaestroInitializationFinishedMessage>(OnMaestroInitializationFinished);
        }

        #endregion

        #region Maestro Handling

        private void OnMaestroInitializationFinished(PrankMaestroInitializationFinishedMessage msg)
        {
            if (_initialized)
                return;
            _initialized = true;
            _prankMaestro = msg.PrankMaestro;

            Initialize(msg.PrankModel, msg.PrankView);
        }

        private void Initialize(PrankModel prankModel, IPrankView prankView)
        {
            StartCoroutine(SetPrankViewData(prankView, prankModel));
        }

        private IEnumerator ResetPrank(IPrankView prankView)
        {
            // Waits one frame before resetting the scene, and another before starting the battle.
            // The battle is not started if no maestro was supplied.
            yield return null;
            prankView.ResetScene();

            if (_prankMaestro != null)
            {
                yield return null;
                _prankMaestro.StartBattle();
            }
        }

        private IEnumerator SetPrankViewData(IPrankView prankView, PrankModel prankModel)
        {
            IEnumerator waitForBlockers = WaitForBlockerDownloads(prankModel);
            while (waitForBlockers.MoveNext())
            {
                yield return null;
            }

            // Helpers are registered after the downloads finish and before any character is added.
            InitializeHelpers(prankView);

            prankView.SetRegion(prankModel.RegionId);

            IEnumerator statusVfxLoad = prankView.AddStatusVfx();
            while (statusVfxLoad.MoveNext())
            {
                yield return null;
            }

            IEnumerator characterLoad = LoadCharacters(prankView, prankModel);
            while (characterLoad.MoveNext())
            {
                yield return null;
            }

            // Reset runs only after every character has reported back, so the scene reset sees the
            // full roster.
            IEnumerator resetPrank = ResetPrank(prankView);
            while (resetPrank.MoveNext())
            {
                yield return null;
            }
        }

        /// <summary>
        /// Asks the asset layer to check the region background bundle and every character's bundle.
        /// It then waits, one frame per check, while any blocker remains, but only when the
        /// tutorial is disabled or the on-rails tutorial is completed. Otherwise it finishes right
        /// after the checks.
        /// </summary>
        private static IEnumerator WaitForBlockerDownloads(PrankModel prankModel)
        {
            AssetFacade assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();

            assetFacade.CheckAssetBundleForPrankBackground(prankModel.RegionId);

            for (int i = 0; i < prankModel.AllCharacters.Count; i++)
            {
                assetFacade.CheckAssetBundleForCharacter(prankModel.AllCharacters[i].GameItemId);
            }
            
            if (TutorialFacade.DisableTutorial || ServiceFactory.Instance.Resolve<TutorialFacade>().OnRailsTutorialCompleted)
            {
                while (AssetBundleManager.Instance.ContainsBlocker())
                {
                    yield return null;
                }
            }
        }


        /// <summary>
        /// Adds Team1 and then Team2, passing each character's index within its own team. The
        /// routine finishes only when the Add callbacks have filled the list to the total. For
        /// example, teams of 3 and 2 wait for 5 callbacks, so it relies on every AddCharacter call
        /// invoking its callback exactly once.
        /// </summary>
        private static IEnumerator LoadCharacters(IPrankView prankView, PrankModel prankModel)
        {
            // This is synced up this way to ensure that the character gets
            // added to the hierarchy in the correct order. It gets much more complex
            // if they just use the callback to add themselves to the right index when done
            var sceneObjects = new List<ISceneObject>();

            for (int i = 0; i < prankModel.Team1.Count; i++)
            {
                string gameItemId = prankModel.Team1[i].GameItemId;
                string name = prankModel.Team1[i].Name;
                string id = prankModel.Team1[i].UniqueId;

                // Every character is added with ECharacterSetType.SET_NONE.
                prankView.AddCharacter(id, gameItemId, name, (int) ECharacterSetType.SET_NONE,
                    EPrankTeam.Team1, i, sceneObjects.Add);
            }

            for (int i = 0; i < prankModel.Team2.Count; i++)
            {
                string gameItemId = prankModel.Team2[i].GameItemId;
                string name = prankModel.Team2[i].Name;
                string id = prankModel.Team2[i].UniqueId;

                prankView.AddCharacter(id, gameItemId, name, (int) ECharacterSetType.SET_NONE,
                    EPrankTeam.Team2, i, sceneObjects.Add);
            }

            int expectedNumOfCharacters = prankModel.Team1.Count + prankModel.Team2.Count;

            while (sceneObjects.Count < expectedNumOfCharacters)
                yield return null;
        }

        private void InitializeHelpers(IPrankView prankView)
        {
            // Passing true includes helpers on inactive children. Each helper is registered under
            // its Type name and then stores its current transform as its default.
            var subHelpers = GetComponentsInChildren<IHelperComponent>(true);
            foreach (var helper in subHelpers)
            {
                prankView.AddSceneObject(helper.Type.ToString(), helper.SceneObject);
                helper.StoreTransformAsDefault();
            }

            // Stage components are registered under their StageIdentifier name, without storing a
            // default transform.
            var stageComps = GetComponentsInChildren<IStageComponent>(true);
            foreach (var helper in stageComps)
            {
                prankView.AddSceneObject(helper.StageIdentifier.ToString(), helper.SceneObject);
            }
        }

        #endregion
    }
}
