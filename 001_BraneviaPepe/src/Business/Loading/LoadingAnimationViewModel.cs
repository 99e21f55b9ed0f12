/*
 * Drives the loading-screen bomb animation from loading progress messages. Each recognized step
 * start moves a stop point along the bombing clip, and Update freezes the animator when the clip
 * passes it, so the fuse only advances as loading advances. The player age check hides the sparks
 * until it finishes, and reaching the intro or city builder scene plays the exploding state. The
 * root object survives scene loads as a single live copy, and OnLoadingAnimationEnded raises the
 * fade-out message and destroys it.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Common.MVVM;
using UnityEngine;

namespace Branevia.Pepe.Business.Loading
{
    public class LoadingAnimationViewModel : ViewModel
    {
        public PropertyBinding<bool> ShowSparksBinding;

        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private string _explodingStateName = "exploding";

        [SerializeField]
        private string _bombingStateName = "bombing";
        
        /// <summary>
        /// Each step value moves the stop point forward by one ninth of the clip's normalized
        /// length.
        /// </summary>
        private float _stepDeltaAmount = 1 / 9f;
        // Here to make sure only one exists, even if between reloads or when navigating back to CB and so forth.
        private static GameObject _rootInstance;
        private float _nextStepTime;

        private void Start()
        {
            ShowSparksBinding.Value = true;
            NotifyStep(ELoadingStep.Start);

            // Keeping this here to ensure we always have one instance of the root object.
            if (_rootInstance != null)
            {
                Destroy(_rootInstance);
            }

            _rootInstance = transform.root.gameObject;
            DontDestroyOnLoad(_rootInstance);

            // The three listeners are added here and removed in OnDestroy, so messages stop once
            // the component is gone.
            MessageRouter.AddListener<LoadingStepStartedMessage>(OnLoadingStepStarted);
            MessageRouter.AddListener<LoadingStepFinishedMessage>(OnLoadingStepFinished);
            MessageRouter.AddListener<SceneFinishedLoadMessage>(OnSceneFinishedLoad);
        }

        private void OnDestroy()
        {
            MessageRouter.RemoveListener<LoadingStepStartedMessage>(OnLoadingStepStarted);
            MessageRouter.RemoveListener<LoadingStepFinishedMessage>(OnLoadingStepFinished);
            MessageRouter.RemoveListener<SceneFinishedLoadMessage>(OnSceneFinishedLoad);
        }

        private void OnLoadingStepStarted(LoadingStepStartedMessage obj)
        {
            if (obj.Step is CheckInternetConnection)
            {
                NotifyStep(ELoadingStep.CheckConnectionState);
            }
            else if (obj.Step is LoadAccount)
            {
                NotifyStep(ELoadingStep.LoadAccount);
            }
            else if (obj.Step is InitializeRegions)
            {
                NotifyStep(ELoadingStep.RegionSetupInit);
            }
            else if (obj.Step is InitializeClientServices)
            {
                NotifyStep(ELoadingStep.InitializeClientServices);
            }
            else if (obj.Step is CheckPlayerAge)
            {
                // The age check starts no animation step; the sparks stay hidden until
                // OnLoadingStepFinished turns them back on.
                SetSparksEnabled(false);
            }
            else if (obj.Step is PreloadScenes)
            {
                NotifyStep(ELoadingStep.RequestPreloadScenes);
            }
        }
        

        private void OnLoadingStepFinished(LoadingStepFinishedMessage obj)
        {
            if (obj.Step is CheckPlayerAge)
            {
                SetSparksEnabled(true);
            }
        }

        public void NotifyStep(ELoadingStep loadingStep)
        {
            _animator.speed = 1.0f;
            // Example: a step whose enum value is 2 gives (2 + 1) / 9 ≈ 0.333, so the clip plays
            // to one third before freezing; resetting speed to 1 resumes a clip that Update had
            // paused.
            _nextStepTime = (((int) loadingStep) + 1) * _stepDeltaAmount;
            SetSparksEnabled(true);
        }

        public void SetSparksEnabled(bool value)
        {
            ShowSparksBinding.Value = value;
        }

        private void OnSceneFinishedLoad(SceneFinishedLoadMessage message)
        {
            // Other scene states leave the animation where it is.
            if (message.NewState == GameState.Intro || message.NewState == GameState.CityBuilder)
                NotifyExplosion();
        }

        public void NotifyExplosion()
        {
            _animator.speed = 1.0f;
            _animator.Play(_explodingStateName, 0);
        }

        private void Update()
        {
            // Once the stop point reaches 1 or more, nothing pauses the clip anymore.
            if (_nextStepTime < 1.0f)
            {
                var state = _animator.GetCurrentAnimatorStateInfo(0);

                // The IsName check limits pausing to the bombing state, so the exploding state is
                // never frozen here.
                if (state.IsName(_bombingStateName) && state.normalizedTime > _nextStepTime)
                {
                    _animator.speed = 0.0f;
                    // Recording the frozen time keeps this check false on later frames until
                    // NotifyStep sets a new stop point.
                    _nextStepTime = state.normalizedTime;
                }
            }
        }

        public void OnLoadingAnimationEnded()
        {
            MessageRouter.RaiseMessage(new LoadingScreenFadeOutMessage());
            Destroy(_rootInstance);
        }
    }
}
