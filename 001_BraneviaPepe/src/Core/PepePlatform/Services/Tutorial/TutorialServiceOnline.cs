using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Common.FileManagement;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GlobalTime;
using Branevia.Util;
using LitJson;
using Pepe.Client.Services;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service.Tutorial;
using Pepe.Client.Services.Transport.Tutorial;
using Thrift.Protocol;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.Tutorial
{
	/// <summary>
	/// Tutorial service that loads step data, tracks substep timings and sends start and complete
	/// requests, holding back one unsent intro request until the device is online again.
	/// </summary>
	public class TutorialServiceOnline : ITutorialService
	{
		public TutorialServiceOnline(ClientServices pParent)
			: base(pParent)
		{
		}

		public override void Initialize()
		{
			_dataById = new Dictionary<string, TutorialStepData>();
			_inventoryService = _parent.Get<IPlayerInventory>();
			DateTime now = DateTime.Now;
			_notSentTutorialStep = null;
			EventProxy.StartCoroutine(GetModels());
			// GetModels only starts a coroutine, so this measures just the setup time, not the
			// model load.
			_initializeTime = DateTime.Now - now;
		}

		private IEnumerator GetModels()
		{
			// Wait until the tutorial in memory is updated with the latest version.
			// If the update fails, we will use the latest tutorial version we have locally.
			ITutorialContentManager tutorialContentManager = PepeStaticContentManager.Instance.GetManager<ITutorialContentManager>();
			// Polls every frame with no timeout; readiness depends on the content manager
			// eventually setting IsUpToDate.
			while (!tutorialContentManager.IsUpToDate)
			{
				yield return null;
			}

			// Load the tutorial models from disk.
			TutorialModelsContent tutorialModels = TutorialModelsContent.LoadContentFromDisk();
			if (tutorialModels == null)
			{
				// A missing or unreadable models file gives null: the service fails rather than going
				// Ready with no steps.
				Status = EStatus.Error;
				NotifyCriticalError(ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Tutorial, EClientErrorType.UnexpectedError));
				yield break;
			}

			// Wait until the player inventory has been initialized.
			IPlayerInventory inventory = _parent.Get<IPlayerInventory>();
			while (!inventory.HasType(EPlayerItemType.TutorialStep))
			{
				yield return null;
			}

			// Create substeps.
			Thread myThread = new Thread(InitSubsteps);
			// Parsing step JSON runs on a worker thread; Status stays unset until the thread has
			// finished, so _dataById must not be read before Ready.
			myThread.Start(tutorialModels);

			// Wait until the game items have been initialized.
			BaseGameItemService gameItemService = _parent.Get<BaseGameItemService>();
			while (!gameItemService.HasType(GameItemType.TutorialStep))
			{
				yield return null;
			}
			// The models are handed over while the worker thread may still be running; both only
			// read them.
			gameItemService.SetTutorialModels(tutorialModels);

			while (myThread.IsAlive)
			{
				yield return null;
			}

			// Set the tutorial service as ready.
			Status = EStatus.Ready;
		}

		/// <summary>
		/// Runs off the main thread, so it must not call Unity APIs other than Mathf.
		/// </summary>
		private void InitSubsteps(object obj)
		{
			TutorialModelsContent tutorialModels = (TutorialModelsContent)obj;
			// Create substeps.
			for (int i = 0, count = tutorialModels.StepConfigList.Count; i < count; ++i)
			{
				StepConfigContent config = tutorialModels.StepConfigList[i];

				// The cast throws if the item with this id is not a PlayerItemTutorialStep; a
				// missing item gives null and the step is still loaded.
				PlayerItemTutorialStep tutorialStep = (PlayerItemTutorialStep)_inventoryService.GetItemByItemId(config.StepId);

				// Do not load already completed tutorial steps.
				if (tutorialStep == null || !tutorialStep.Completed)
				{
					TutorialStepData data = JsonMapper.ToObject<TutorialStepData>(config.StepData);
					// A duplicate StepId throws on the worker thread, and the service then becomes
					// Ready with the data only partly loaded.
					_dataById.Add(config.StepId, data);

					// Create client only data.
					int subStepCount = Mathf.Max(1, data.Configurations.Count);
					data.EndTimes = new List<long>(subStepCount);
					for (int substepIndex = 0; substepIndex < subStepCount; ++substepIndex)
					{
						data.EndTimes.Add(0);
					}
				}
			}
		}

		public override void AfterInitialize()
		{
			AnalyticsInitComplete = true;
			AnalyticsInitSuccess = Status == EStatus.Ready;
			// DateTime.Millisecond is only the millisecond of the current second.
			AnalyticsManager.Instance.AddTutorialServiceInitialization(AnalyticsInitSuccess, (long)_initializeTime.TotalMilliseconds, DateTime.Now.Millisecond);
		}

		public override void RequestTutorialStepStart(PlayerItemTutorialStep step, Action onSuccess = null)
		{
			if (step != null)
			{
				step.BeginTime = _parent.Get<IGlobalTime>().ServerTime();
				step.Started = true;
				// BeginTime and Started are set before this check, so they hold even when the
				// request is deferred.
				if (step.GetGameItem<GITutorialStep>().StepType == ETutorialStepType.Intro &&
				    Application.internetReachability == NetworkReachability.NotReachable)
				{
					// Tutorial intro is mandatory and must be complete before user can play.
					// If there is no internet we skip start so as to avoid freezing the game.
					// Simulate step failure so the system tries to resend this step later.
					HandleTutorialStepRequestFailed(step, TutorialStepWrapper.InvalidSubstepId);
				}
				else
				{
					SendStartStepRequest(step, onSuccess);
				}
			}
		}

		public override TutorialStepData GetStepData(string stepItemId)
		{
			TutorialStepData step;
			_dataById.TryGetValue(stepItemId, out step);
			return step;
		}

		public override void RequestTutorialStepSkip(PlayerItemTutorialStep step, Action onSuccess = null)
		{
			if (step != null)
			{
				step.Completed = true;
				TutorialStepData stepData = GetStepData(step.ItemId);
				// Throws if the step was not loaded or was already completed, since its data is
				// then missing from _dataById.
				int count = stepData.EndTimes.Count;
				for (int i = 0; i < count; ++i)
				{
					TrackSubstepComplete(step, i, true);
				}

				// Skipping sends a single complete request at index 0 after every substep has been
				// timed.
				SendCompleteStepRequest(step, 0, onSuccess);
			}
		}

		public override void RequestTutorialStepComplete(PlayerItemTutorialStep step, int index, Action onSuccess = null)
		{
			if (step != null)
			{
				TrackSubstepComplete(step, index, false);
				// The indexer throws if the step has no data, for example after its final substep
				// has already been completed.
				TutorialStepData data = _dataById[step.ItemId];
				// Only the last index finishes the step; with three end times, indexes 0 and 1
				// return here and index 2 sends the request.
				if (index < data.EndTimes.Count - 1)
				{
					// Not all steps are complete.
					return;
				}

				step.Completed = true;
				// Data is removed before sending, so a later call for this step throws on the
				// lookup.
				_dataById.Remove(step.ItemId);
				if (step.GetGameItem<GITutorialStep>().StepType == ETutorialStepType.Intro &&
				    Application.internetReachability == NetworkReachability.NotReachable)
				{
					// Tutorial intro is mandatory and must be completed before the user can play.
					// If there is no internet we skip complete so as to avoid freezing the game.
					HandleTutorialStepRequestFailed(step, index);
				}
				else
				{
					SendCompleteStepRequest(step, index, onSuccess);
				}
			}
		}

		private void TrackSubstepComplete(PlayerItemTutorialStep step, int index, bool isSkipping)
		{
			long beginTime = _parent.Get<IGlobalTime>().ServerTime();
			if (isSkipping)
			{
				step.BeginTime = beginTime;
			}
			TutorialStepData data = _dataById[step.ItemId];
			// The index must be below EndTimes.Count, or this throws.
			data.EndTimes[index] = beginTime;
			AnalyticsManager.Instance.TrackCompleteTutorialSubstep(step, data, index);
		}

		public override bool HasPendingSteps()
		{
			return _notSentTutorialStep != null;
		}

		private void HandleTutorialStepRequestFailed(PlayerItemTutorialStep step, int index)
		{
			// Only one pending step is held; a later failure replaces the previous one.
			_notSentTutorialStep = new TutorialStepWrapper(step, index);
			if (_waitForConnectionAndResendTutorialStepRoutine == null)
			{
				// At most one resend coroutine runs; the new pending step is picked up by the one
				// already waiting.
				_waitForConnectionAndResendTutorialStepRoutine = EventProxy.StartCoroutine(WaitForConnectionAndResendTutorialStep());
			}
		}

		private IEnumerator WaitForConnectionAndResendTutorialStep()
		{
			while (Application.internetReachability == NetworkReachability.NotReachable)
			{
				// Wait until there is internet.
				yield return null;
			}

			// The pending step is cleared once it is resent, so a request failing again will store
			// itself anew.
			ResendLastTutorialStep();

			// Added delay to avoid concurrency problems with commit in ledger.
			yield return new WaitForSecondsRealtime(1.0f);

			// Resume services so the connection is re-validated.
			((PepeServiceFacade)PepePlatformFacade.Instance()).Resume();
			// Clearing the handle lets a later failure start a new coroutine.
			_waitForConnectionAndResendTutorialStepRoutine = null;
			if (HasPendingSteps())
			{
				// A step that failed again during the delay is picked up by a new coroutine.
				_waitForConnectionAndResendTutorialStepRoutine = EventProxy.StartCoroutine(WaitForConnectionAndResendTutorialStep());
			}
		}

		private void ResendLastTutorialStep()
		{
			if (_notSentTutorialStep.IsStartingStep)
			{
				SendStartStepRequest(_notSentTutorialStep.Step);
			}
			else
			{
				SendCompleteStepRequest(_notSentTutorialStep.Step, _notSentTutorialStep.SubstepId);
			}

			_notSentTutorialStep = null;
		}

		private void SendStartStepRequest(PlayerItemTutorialStep step, Action onSuccess = null)
		{
			_analyticsStartStepRequestStart = DateTime.Now;
			TStartStepRequest tutorialStepRequest = new TStartStepRequest();
			tutorialStepRequest.PlayerTutorialStepIdentifier = step.PlayerItemId;
			// The first callback is for analytics timing only; the last one updates the inventory
			// cache and then calls onSuccess.
			StartStep startStepRequest = new StartStep(tutorialStepRequest,
			   StartStepSuccess,
			   error => OnTutorialError(error, step, TutorialStepWrapper.InvalidSubstepId),
			   response => {
				   _inventoryService.CacheUpdateCallback(response);
				   if (onSuccess != null)
				   {
					   onSuccess();
				   }
			   }
			);

			((PepeServiceFacade)PepePlatformFacade.Instance()).MakeRequest(startStepRequest, false);
		}

		private void StartStepSuccess(TBase obj)
		{
			// A shared start field, so overlapping start requests measure from the most recent
			// send.
			TimeSpan requestTime = DateTime.Now - _analyticsStartStepRequestStart;
			AnalyticsManager.Instance.TrackStartTutorialStepRequest(requestTime, "StartTutorialStep");	
		}

		private void SendCompleteStepRequest(PlayerItemTutorialStep step, int index, Action onSuccess = null)
		{
			_analyticsCompleteStepRequestStart = DateTime.Now;
			TCompleteStepRequest tutorialStepRequest = new TCompleteStepRequest();
			tutorialStepRequest.PlayerTutorialStepIdentifier = step.PlayerItemId;
			CompleteStep stepRequest = new CompleteStep(tutorialStepRequest,
				delegate(TCompleteStepResponse response) { CompleteStepSuccess(); },
				error => OnTutorialError(error, step, index),
				delegate(ParsedServiceResponse<TCompleteStepResponse> obj)
				{
					// rewardId is the player item id of the step, which tags the reward message.
					OnTutorialStepCompleted(step.PlayerItemId, obj);
					if (onSuccess != null)
					{
						onSuccess();
					}
				}
			);
			((PepeServiceFacade)PepePlatformFacade.Instance()).MakeRequest(stepRequest, false);
		}

		private void CompleteStepSuccess()
		{
			TimeSpan requestTime = DateTime.Now - _analyticsCompleteStepRequestStart;
			AnalyticsManager.Instance.TrackCompleteTutorialStepRequest(requestTime, "CompleteTutorialStep");
		}

		private void OnTutorialStepCompleted(string rewardId, ParsedServiceResponse<TCompleteStepResponse> obj)
		{
			// Update cached data.
			_inventoryService.CacheUpdate(obj, true);

			// Notify reward drop.
			if (obj.ServiceResponse != null && obj.ServiceResponse.ItemDrops != null && obj.ServiceResponse.ItemDrops.Count > 0)
			{
				List<GIItemDropEntity> itemDrops = new List<GIItemDropEntity>(obj.ServiceResponse.ItemDrops.Count);
				for (int i = 0; i < obj.ServiceResponse.ItemDrops.Count; ++i)
				{
					itemDrops.Add(new GIItemDropEntity(obj.ServiceResponse.ItemDrops[i]));
				}
				MessageRouter.RaiseMessage(new RewardDropMessage(rewardId, itemDrops));
			}
		}

		private void OnTutorialError(ErrorResponse error, PlayerItemTutorialStep step, int substepId)
		{
			// Only code 299 on an intro step is queued for retry; any other error is critical
			// unless a step is already pending.
			if (error.Code == 299 &&
			    step.GetGameItem<GITutorialStep>().StepType == ETutorialStepType.Intro)
			{
				// Initial error only with intro steps.
				HandleTutorialStepRequestFailed(step, substepId);
			}
			else if (!HasPendingSteps())
			{
				// Do not notify error for substeps or other steps after intro as they can be continued later.
				NotifyCriticalError(ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Tutorial, error));
			}
		}

		// --- PRIVATE MEMBERS ---

		private TutorialStepWrapper _notSentTutorialStep;

		private Coroutine _waitForConnectionAndResendTutorialStepRoutine;

		private IPlayerInventory _inventoryService;

		private TimeSpan _initializeTime;
		private DateTime _analyticsStartStepRequestStart;
		private DateTime _analyticsCompleteStepRequestStart;

		private Dictionary<string, TutorialStepData> _dataById;
	}

	internal class TutorialStepWrapper
	{
		/// <summary>
		/// A substep id of -1 marks a pending start request rather than a complete.
		/// </summary>
		public const int InvalidSubstepId = -1;

		public readonly PlayerItemTutorialStep Step;
		public readonly int SubstepId;

		public TutorialStepWrapper(PlayerItemTutorialStep step, int substepId)
		{
			Step = step;
			SubstepId = substepId;
		}

		public bool IsStartingStep
		{
			get { return SubstepId == InvalidSubstepId; }
		}
	}
}
