/*
 * Runs one root loading step as a coroutine on an event proxy and raises a finished event when
 * that step completes. It also listens on a message router, where start and finish messages track
 * the current step. Error messages stop loading, raise an error event and, for behaviours outside
 * a fixed list, tell the scene manager to stop downloads and show an error state. The constructor
 * registers the listeners and Stop removes them, so after Stop or an error this instance ignores
 * later messages.
 */
using Branevia.Pepe.Business.Manager;
using Branevia.Pepe.Common.Decoupling;
using Branevia.Pepe.Core.PepePlatform.Events;
using System;
using System.Collections;
using UnityEngine;

namespace Branevia.Pepe.Business.Loading
{
    public class LoadingManager
    {
        public event Action OnLoadingFinished;
        public event Action OnLoadingError;

		
		private readonly ILoadingStep _loadingStep;
        private readonly IMessageRouter _messageRouter;
        private readonly IEventProxy _eventProxy;
        private readonly ITime _time;
        private readonly IApplication _application;
        private readonly IPepeSceneManager _pepeSceneManager;
        private Coroutine _loadingCR;
        /// <summary>
        /// Set by a started message and cleared only when a finished message carries the same step,
        /// so a finish for a different step leaves it unchanged.
        /// </summary>
        private ILoadingStep _currentStep;

        public bool IsRunning
        {
            // Only Stop clears the handle, so this stays true after RunLoadingStep ends normally.
            get { return _loadingCR != null; }
        }

		
		~LoadingManager()
		{
			Stop();
		}
		
		public LoadingManager(
			ILoadingStep loadingStep,
			IMessageRouter messageRouter,
			IEventProxy eventProxy,
			ITime time,
			IApplication application,
			IPepeSceneManager pepeSceneManager)
        {
            _loadingStep = loadingStep;
            _messageRouter = messageRouter;
            _eventProxy = eventProxy;
            _time = time;
            _application = application;
            _pepeSceneManager = pepeSceneManager;

			_messageRouter.AddListener<ErrorNotificationMessage>(OnErrorNotification);
            _messageRouter.AddListener<LoadingStepStartedMessage>(OnLoadingStepStarted);
            _messageRouter.AddListener<LoadingStepFinishedMessage>(OnLoadingStepFinished);
        }

        public void Stop()
        {
			_messageRouter.RemoveListener<ErrorNotificationMessage>(OnErrorNotification);
			_messageRouter.RemoveListener<LoadingStepStartedMessage>(OnLoadingStepStarted);
            _messageRouter.RemoveListener<LoadingStepFinishedMessage>(OnLoadingStepFinished);

            if (_loadingCR != null)
            {
                _eventProxy.StopCoroutine(_loadingCR);
                _loadingCR = null;
            }
        }

        public void Start()
        {
            _time.timeScale = 1;
            _application.backgroundLoadingPriority = ThreadPriority.High;
            _loadingCR = _eventProxy.StartCoroutine(RunLoadingStep());
        }

        private IEnumerator RunLoadingStep()
        {
            // The finished event fires only after the root step's yielded value completes; if Stop
            // runs first the coroutine is halted and the event never fires.
            yield return _loadingStep.Start();

            if (OnLoadingFinished != null)
            {
                OnLoadingFinished();
            }
        }

        private void OnLoadingStepStarted(LoadingStepStartedMessage obj)
        {
            _currentStep = obj.Step;
        }

        private void OnLoadingStepFinished(LoadingStepFinishedMessage obj)
        {
            if (_currentStep == obj.Step)
            {
                _currentStep = null;
            }
        }
		
		private void OnErrorNotification(ErrorNotificationMessage msg)
        {
			// Stop runs before the error event, so listeners are removed and the coroutine halted
			// before handlers run, and OnLoadingFinished cannot follow.
			Stop();
			
			if (OnLoadingError != null)
            {
                OnLoadingError();
            }
			
			switch (msg.Behaviour)
            {
                case EErrorBehaviour.ForceUpdate:
                case EErrorBehaviour.MaintenanceMode:
                case EErrorBehaviour.StorageError:
                case EErrorBehaviour.PlayerOrDeviceBanned:
                case EErrorBehaviour.PlayerUnbanned:
                case EErrorBehaviour.ConnectionLost:
                    break;
                default:
					_pepeSceneManager.StopDownloadsAndChangeUIState("LOADING_ERROR",msg.Message);
                    break;
            }
        }
    }
}
