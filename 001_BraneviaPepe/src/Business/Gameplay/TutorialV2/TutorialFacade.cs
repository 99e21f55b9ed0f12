/*
 * Tracks the player's tutorial-step inventory items, works out which steps can run, drives one
 * current step through its substeps, and sends start, progress, complete and skip requests to the
 * tutorial service. The constructor resolves services, subscribes to inventory and scene-load
 * messages, auto-skips contextual steps that were left started, and runs a first Refresh;
 * Initialize then enables the intro-step handling and manual-claim toggling that
 * UpdateAvailableSteps only does once _initialized is set. Refresh rebuilds the step snapshot,
 * AvailableSteps, marker configs and feature marker configs, in that order. Contextual steps that
 * arrive by inventory message are queued and held out of the snapshot until
 * StartContextualTutorialStep releases them. Intro-step skips lock the UI until the service
 * callback refreshes state.
 */
using System.Collections.Generic;
using System.Linq;

using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.TutorialV2.Markers;
using Branevia.Pepe.Business.Gameplay.TutorialV2.Recovery;
using Branevia.Pepe.Business.Manager.DeepLink;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.Queue;
using Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands;
using Branevia.Pepe.Core.PepePlatform.Services.Tutorial;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Util;

using Cymetec;

using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2
{
	/// <summary>
	/// Dispose removes the two message listeners the constructor adds.
	/// </summary>
	public class TutorialFacade : System.IDisposable
	{
		/// <summary>
		/// Substep configuration index the current intro step should begin at; set from recovery
		/// data when resuming after a skip, and reset to 0 once a step's last substep completes.
		/// </summary>
		public int InitialConfig { get; private set; }

		/// <summary>
		/// Snapshot of tutorial-step inventory items, rebuilt by UpdateAvailableSteps; contextual
		/// steps still waiting in the queue are left out.
		/// </summary>
		private readonly List<PlayerItemTutorialStep> _playerSteps = new List<PlayerItemTutorialStep>();
		/// <summary>
		/// Contextual steps already sent to the queue service, matched by ItemId so repeated
		/// inventory messages don't enqueue the same step twice.
		/// </summary>
		private readonly List<PlayerItemTutorialStep> _queuedTutorialStepIds = new List<PlayerItemTutorialStep>();
		/// <summary>
		/// Contextual steps enqueued but not yet started; UpdateAvailableSteps leaves them out of
		/// _playerSteps until StartContextualTutorialStep removes them.
		/// </summary>
		private readonly List<PlayerItemTutorialStep> _waitingContextualTutorialSteps = new List<PlayerItemTutorialStep> ();
		private readonly GITutorialConfig _tutorialConfig;
		private readonly IPlayerInventory _inventory;
		private readonly QueueService _queueService;
		private readonly ITutorialService _tutorialService;
		private readonly CollectionFacade _collectionFacade;

		/// <summary>
		/// Item IDs whose final substep completion was requested, so they drop out of
		/// AvailableSteps before the inventory marks them Completed.
		/// </summary>
		private readonly HashSet<string> _completeStepRequests;
		/// <summary>
		/// IDs of contextual steps that were auto-skipped; any newly received contextual step that
		/// depends on one of them is skipped as well.
		/// </summary>
		private readonly HashSet<string> _autoCompleteDependencies = new HashSet<string>();
		/// <summary>
		/// Intro steps already sent a skip request, so later refreshes don't request the same skip
		/// again.
		/// </summary>
		private readonly HashSet<string> _skippedSteps = new HashSet<string> ();
		
		private PlayerItemTutorialStep _currentStep;

		private PlayerItemTutorialConfig _tutorialConfigItem;

		/// <summary>
		/// Recovery target with a deep link, held until Recover opens it.
		/// </summary>
		private StepRecoveryTarget _stepRecoveryTarget;

		/// <summary>
		/// Set by ReadyToRecover; before that a pending recovery deep link is stored but not
		/// opened.
		/// </summary>
		private bool _readyToRecover;

		/// <summary>
		/// Starts true, so the first unfinished intro step seen after initialization is handled as
		/// a resume: it is skipped when it can't resume, otherwise recovery data picks its starting
		/// config. StartStep clears it.
		/// </summary>
		private bool _skippedLastStep;

		/// <summary>
		/// True while an intro skip request is pending; the UI stays locked for that time.
		/// </summary>
		private bool _waitingSkipRequest;

		private bool _initialized;

		/// <summary>
		/// Real time of the last substep completion, used to compute the durations in breadcrumbs;
		/// 0 means durations are measured from startup.
		/// </summary>
		private float _completionTimeOfLastTutorialStep;

		/// <summary>
		/// Feature markers latched on; completed steps and IsFeatureMarkerActivated add to it and
		/// the shown code never removes entries.
		/// </summary>
		public readonly HashSet<string> ActiveFeatureMarkers = new HashSet<string>();

		public TutorialFacade()
		{
			_skippedLastStep = true;
			_inventory = Frictionless.ServiceFactory.Instance.Resolve<ClientServices> ().Get<IPlayerInventory> ();
			_queueService = Frictionless.ServiceFactory.Instance.Resolve<QueueService>();
			_tutorialService = Frictionless.ServiceFactory.Instance.Resolve<ClientServices> ().Get<ITutorialService> ();
			_collectionFacade = Frictionless.ServiceFactory.Instance.Resolve<CollectionFacade>();
			_completionTimeOfLastTutorialStep = 0.0f;

			// Without a tutorial config game item the constructor returns here, before the lists,
			// listeners and first refresh are set up.
			List<GIModel> tutorialConfigs = Frictionless.ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemsByType(GameItemType.TutorialConfig);
			if(tutorialConfigs == null || tutorialConfigs.Count < 1)
			{
				return;
			}

			_tutorialConfig = tutorialConfigs[0] as GITutorialConfig;
			ValidActivationConfigs = new List<MarkerConfig>();
			ValidFeatureActivationConfigs = new List<FeatureMarkerConfig>();

			AvailableSteps = new List<GITutorialStep>();

			_completeStepRequests = new HashSet<string>();

			if (!DisableTutorial)
			{
				MessageRouter.AddListener<InventoryItemsMessage>(OnInventoryItemsMessageReceived);
				MessageRouter.AddListener<SceneFinishedLoadMessage>(OnSceneLoaded);
			}

			// A contextual step that was started but never completed is skipped now, and its ID is
			// recorded so steps depending on it are auto-skipped too.
			List<PlayerItem> items = _inventory.GetItemsByType(EPlayerItemType.TutorialStep);
			for(int i = 0; i < items.Count; ++i)
			{
				PlayerItemTutorialStep step = items[i] as PlayerItemTutorialStep;

				if (step != null && !step.Completed && step.GetGameItem<GITutorialStep>().StepType == ETutorialStepType.Contextual && step.Started)
				{
					RequestCompleteUnfinishedStep(step);
				}
			}

			Refresh();
		}

		/// <summary>
		/// Idempotent. The constructor's refresh may already have found the on-rails tutorial
		/// complete, in which case manual claiming is enabled; the refresh that follows runs the
		/// intro logic that needs _initialized.
		/// </summary>
		public void Initialize()
		{
			if (_initialized)
			{
				return;
			}

			if (OnRailsTutorialCompleted)
			{
				_collectionFacade.ManualClaimEnabled = true;
			}

			_initialized = true;
			Refresh();
		}

		private void Refresh()
		{
			UpdateAvailableSteps();
			UpdateActivationConfigs();
			UpdateFeatureActivationConfigs(-1);
		}

		/// <summary>
		/// While a skip request is still pending, the UI is locked again after each scene load.
		/// </summary>
		private void OnSceneLoaded(SceneFinishedLoadMessage obj)
		{
			if (_waitingSkipRequest)
			{
				SetUiBlocker(true);
			}
		}

		/// <summary>
		/// Clearing _waitingSkipRequest makes a late OnSkipCompleted callback a no-op; clearing
		/// _initialized lets a later Initialize run again.
		/// </summary>
		public void Dispose()
		{
			_waitingSkipRequest = false;

			if (!DisableTutorial)
			{
				MessageRouter.RemoveListener<InventoryItemsMessage>(OnInventoryItemsMessageReceived);
				MessageRouter.RemoveListener<SceneFinishedLoadMessage>(OnSceneLoaded);
			}

			_initialized = false;
		}

		/// <summary>
		/// For each uncompleted contextual step not yet queued: if it depends on an auto-skipped
		/// step it is skipped, otherwise, if not started, it is held back and enqueued. Any
		/// tutorial-step item in the message triggers a rebuild.
		/// </summary>
		private void OnInventoryItemsMessageReceived(InventoryItemsMessage obj)
		{
			bool needRefresh = false;

			// i holds the item count and k is the index.
			for (int i = obj.Items.Count, k = 0; k < i; ++k)
			{
				if (obj.Items[k].Type == EPlayerItemType.TutorialStep)
				{
					PlayerItemTutorialStep ts = (PlayerItemTutorialStep) obj.Items[k];
					if (ts !=  null && ts.GetGameItem<GITutorialStep>().StepType == ETutorialStepType.Contextual && !ts.Completed)
					{
						bool alreadyQueued = _queuedTutorialStepIds.Exists(p => p.ItemId == ts.ItemId);

						if (!alreadyQueued)
						{
							if (ts.GetGameItem<GITutorialStep>().Dependencies.Exists(c=>_autoCompleteDependencies.Contains(c)))
							{
								RequestCompleteUnfinishedStep(ts);
							}
							else if (!ts.Started)
							{
								_waitingContextualTutorialSteps.Add(ts);
								_queuedTutorialStepIds.Add(ts);
								_queueService.Enqueue(new ContextualTutorialQueueCommand(ts), true);
							}
						}
					}
					needRefresh = true;
				} 
			}

			if (needRefresh)
			{
				// The rebuild is deferred to the next frame; it updates steps and marker configs
				// but not feature marker configs.
				EventProxy.InvokeNextFrame(UpdateAvailableSteps);
			}
		}

		/// <summary>
		/// No callback is passed, so no refresh follows this skip directly.
		/// </summary>
		private void RequestCompleteUnfinishedStep(PlayerItemTutorialStep contextualStep)
		{
			_autoCompleteDependencies.Add(contextualStep.ItemId);
			_tutorialService.RequestTutorialStepSkip(contextualStep,null);
		}

		/// <summary>
		/// Returns true if any step is already current, even one with another ID. Returns false for
		/// an unknown, completed or item-less step, or when a required item is short: with
		/// RequiredItems {A: 3} and 2 of A held, it fails.
		/// </summary>
		public bool StartStep(string stepItemId)
		{
			// Cleared before the early returns, so any start attempt ends the resume-after-skip
			// handling.
			_skippedLastStep = false;

			if (_currentStep != null)
			{
				return true; // step already in progress
			}

			PlayerItemTutorialStep step = _playerSteps.Find(i => i.ItemId == stepItemId);
			if (step == null || step.Completed || step.GetGameItem<GITutorialStep>() == null)
			{ 
				return false;
			}

			if (step.GetGameItem<GITutorialStep>().RequiredItems != null && step.GetGameItem<GITutorialStep>().RequiredItems.Count > 0)
			{
				List<PlayerItem> items = _inventory.GetItemsByItemId(step.GetGameItem<GITutorialStep>().RequiredItems.Keys);
				if(items.Exists(e => e.Quantity < step.GetGameItem<GITutorialStep>().RequiredItems[e.ItemId]))
				{ 
					return false;
				}
			}

			// The start is tracked and requested only once; resuming an already started step just
			// makes it current.
			if(!step.Started)
			{
				TrackTutorialStepStart(step);
				_tutorialService.RequestTutorialStepStart(step, null);
			}

			_currentStep = step;
			IsPlayingIntro = _currentStep.GetGameItem<GITutorialStep>().StepType == ETutorialStepType.Intro;
			// Substep 0 is now reached, so feature markers configured for substep 0 of this step
			// become valid.
			UpdateFeatureActivationConfigs(0);
			return true;
		}

		/// <summary>
		/// Leaves an error-reporting breadcrumb with the step label, the number of end-time entries
		/// and the time since the last completion.
		/// </summary>
		private void TrackTutorialStepStart(PlayerItemTutorialStep step)
		{
			float timeAtStart = Time.realtimeSinceStartup;
			float timeSinceLastCompletedStep = timeAtStart - _completionTimeOfLastTutorialStep;

			CymetecPlatform.Instance.LeaveErrorReportingBreadcrumb (string.Format(
				"TutorialStepStart(step={0},substepCount={1},timeSinceLastCompletedStep={2})",
				step.GetGameItem<GITutorialStep>().Label,
				_tutorialService.GetStepData (step.ItemId).EndTimes.Count,
				timeSinceLastCompletedStep));
		}

		/// <summary>
		/// Multi-substep labels get a 1-based suffix: label "Farm", substep 1 of 3 gives "Farm_2".
		/// The completion time is stored for the next duration.
		/// </summary>
		private void TrackTutorialStepCompletion(int substep, int subStepCount)
		{
			float timeAtCompletion = Time.realtimeSinceStartup;
			string stepLabel = subStepCount <= 1
				? _currentStep.GetGameItem<GITutorialStep>().Label
				: (string.Format ("{0}_{1}", _currentStep.GetGameItem<GITutorialStep>().Label, substep + 1));
			float approximateDuration = timeAtCompletion - _completionTimeOfLastTutorialStep;
			_completionTimeOfLastTutorialStep = timeAtCompletion;

			CymetecPlatform.Instance.LeaveErrorReportingBreadcrumb (string.Format(
				"TutorialStepCompletion(step={0},approximateDuration={1})",
				stepLabel,
				approximateDuration));
		}

		/// <summary>
		/// substep is the zero-based index just finished. With 3 configurations, substeps 0 and 1
		/// only report progress; substep 2 completes the step, clears it and refreshes.
		/// </summary>
		public void AdvanceTutorial(int substep)
		{
			if (_currentStep == null)
			{
				return;
			}

			int subStepCount = _tutorialService.GetStepData(_currentStep.ItemId).Configurations.Count;

			TrackTutorialStepCompletion (substep, subStepCount);
			// Markers configured for the following substep become valid as soon as this one ends.
			UpdateFeatureActivationConfigs(substep + 1);


			if (substep == subStepCount-1)
			{
				// Recorded before the request so the refresh below already excludes this step from
				// AvailableSteps.
				_completeStepRequests.Add(_currentStep.ItemId);
				_tutorialService.RequestTutorialStepComplete(_currentStep, substep, null);
				UpdateActivationConfigs();

				InitialConfig = 0;

				// The game item is read before _currentStep is cleared, since it is needed for the
				// type check below.
				GITutorialStep step = _currentStep.GetGameItem<GITutorialStep>();
				_currentStep = null;

				// Only contextual steps raise their finished message here; the end of the intro
				// sequence is signalled by SendCompleteMessage during Refresh.
				if(step.StepType == ETutorialStepType.Contextual)
				{
					_collectionFacade.ManualClaimEnabled = true;
					MessageRouter.RaiseMessage(new TutorialFinishedMessage(ETutorialStepType.Contextual));
				}

				Refresh();
			}
			else
			{
				_tutorialService.RequestTutorialStepComplete(_currentStep, substep, null);
			}
		}

		public bool HasActiveStep { get { return _currentStep != null; } }
		
		public GITutorialStep CurrentStep { get { return _currentStep != null ? _currentStep.GetGameItem<GITutorialStep>() : null; } }
		public PlayerItemTutorialStep CurrentPlayerItemStep { get { return _currentStep; } }
	
		public List<GITutorialStep> AvailableSteps { get; private set; }

		/// <summary>
		/// Full configured marker list, unfiltered; ValidActivationConfigs holds the subset active
		/// for current progress.
		/// </summary>
		public List<MarkerConfig> ActivationConfigs
		{
			get { return _tutorialConfig.MarkerConfig; }
		}

		public List<FeatureMarkerConfig> FeatureActivationConfigs
		{
			get { return _tutorialConfig.FeatureMarkerConfig; }
		}

		public List<MarkerConfig> ValidActivationConfigs { get; private set; }

		public List<FeatureMarkerConfig> ValidFeatureActivationConfigs { get; private set; }

		
		public bool OnRailsTutorialCompleted { get; private set; }
		public bool IsPlayingIntro { get; private set; }

		public bool DeliveryEnabled { get; set; }

		/// <summary>
		/// Releases a queued contextual step so the rebuild includes it and StartStep can find it.
		/// </summary>
		public void StartContextualTutorialStep(PlayerItemTutorialStep contextualTutorialStep)
		{
			_waitingContextualTutorialSteps.Remove(contextualTutorialStep);
			UpdateAvailableSteps();
		}

		/// <summary>
		/// Rebuilds _playerSteps, may skip an unfinished intro step and return early, then settles
		/// OnRailsTutorialCompleted and rebuilds AvailableSteps. On an early return the rest is
		/// left to the skip callback's Refresh.
		/// </summary>
		private void UpdateAvailableSteps()
		{
			_playerSteps.Clear();

			List<PlayerItem> steps = _inventory.GetItemsByType(EPlayerItemType.TutorialStep);
			for (int i = 0; i < steps.Count; i++)
			{
				bool skipStep = false;

				for(int cs = 0; cs < _waitingContextualTutorialSteps.Count; ++cs)
				{
					if(steps[i].ItemId == _waitingContextualTutorialSteps[cs].ItemId)
					{
						skipStep = true;
						break;
					}
				}

				if (skipStep)
				{
					continue;
				}

				PlayerItemTutorialStep step = steps[i] as PlayerItemTutorialStep;

				// Once initialized, any unfinished non-contextual step turns manual claiming off.
				if (!DisableTutorial && !step.Completed && _initialized && step.GetGameItem<GITutorialStep>().StepType != ETutorialStepType.Contextual)
				{
					_collectionFacade.ManualClaimEnabled = false;
				}

				if (step.GetGameItem<GITutorialStep>().StepType == ETutorialStepType.Intro && !step.Completed && _initialized)
				{
					TutorialStepData data = _tutorialService.GetStepData(step.ItemId);

					// Resuming after a skip, or on the first pass after construction, a step whose
					// data can't resume is skipped.
					if (_skippedLastStep && !data.CanResumeTutorial)
					{
						SkipStep(step);
						return;
					}

					// With no step running, recovery data that doesn't allow starting also causes
					// a skip.
					if (_currentStep == null && data.RecoveryData != null && !data.RecoveryData.CanStart())
					{
						SkipStep(step);

						return;
					}

					// The step is resumable: skipping ends and the starting config comes from
					// recovery data, or 0 without it. A deep-link target is opened now only if
					// ReadyToRecover was called; otherwise it waits for Recover.
					if (_skippedLastStep)
					{
						StopSkipping();

						if (data.RecoveryData != null)
						{
							StepRecoveryTarget target = data.RecoveryData.GetValidConfiguration();
							InitialConfig = target.Config;

							if (!string.IsNullOrEmpty(target.DeepLink))
							{
								_stepRecoveryTarget = target;

								if (_readyToRecover)
								{
									Recover();
								}
							}
							else
							{
								InitialConfig = target.Config;
							}
						}
						else
						{
							InitialConfig = 0;
						}
					}
				}

				_playerSteps.Add(step);
			}

			// The player config item is cached once found; the on-rails tutorial counts as done
			// when its completed group tags include "intro", compared case-insensitively.
			if (_tutorialConfigItem == null && !OnRailsTutorialCompleted)
			{
				List<PlayerItem> tConfigs = _inventory.GetItemsByType(EPlayerItemType.PlayerTutorialConfiguration);

				if (tConfigs != null && tConfigs.Count > 0)
				{
					_tutorialConfigItem = tConfigs[0] as PlayerItemTutorialConfig;

					if (_tutorialConfigItem != null)
					{
						OnRailsTutorialCompleted = _tutorialConfigItem.CompletedGroupTags.Exists(p => p.Equals("intro", System.StringComparison.OrdinalIgnoreCase));
					}

					if (OnRailsTutorialCompleted)
					{
						SendCompleteMessage();
					}
				}
			}

			if (!OnRailsTutorialCompleted)
			{
				if (DisableTutorial)
				{
					OnRailsTutorialCompleted = true;

					if (TutorialManagerV2.Instance != null)
					{
						TutorialManagerV2.Instance.ForceDisableOverlay();
					}
				}
				else
				{
					// Otherwise done only if every configured intro step has a completed player
					// step. Intro steps A and B with only A completed and B missing gives false;
					// the scan stops at the first failure.
					OnRailsTutorialCompleted = true;

					for (int i = 0; i < _tutorialConfig.TutorialSteps.Count; i++)
					{
						if (_tutorialConfig.TutorialSteps[i].StepType == ETutorialStepType.Intro)
						{
							bool found = false;
							for (int j = 0; j < _playerSteps.Count; j++)
							{
								if (_playerSteps[j].ItemId == _tutorialConfig.TutorialSteps[i].Id)
								{
									found = true;

									if (!_playerSteps[j].Completed)
									{
										OnRailsTutorialCompleted = false;
									}

									break;
								}
							}

							if (OnRailsTutorialCompleted && !found)
							{
								OnRailsTutorialCompleted = false;
							}

							if (!OnRailsTutorialCompleted)
							{
								break;
							}
						}
					}

					// OnRailsTutorialCompleted is only set inside the branches guarded by it being
					// false, so the completion message goes out at most once per instance from
					// here.
					if (OnRailsTutorialCompleted)
					{
						SendCompleteMessage();
					}
				}
			}
			
			// A step is available when uncompleted, not awaiting completion, and its service data
			// still has an end time of 0.
			AvailableSteps.Clear();

			for (int i = 0; i < _playerSteps.Count; i++)
			{
				PlayerItemTutorialStep step = _playerSteps[i];

				if (!step.Completed && !_completeStepRequests.Contains(step.ItemId))
				{
					TutorialStepData data = _tutorialService.GetStepData(step.ItemId);
					if (data.EndTimes.Exists(t => t == 0))
					{
						AvailableSteps.Add(step.GetGameItem<GITutorialStep>());
					}
				}
			}

			// Ascending priority, so lower Priority values come first.
			AvailableSteps.Sort(OrderByPriority);

			UpdateActivationConfigs();

			MessageRouter.RaiseMessage(default(TutorialUpdateMessage));
		}

		/// <summary>
		/// Priorities 5, 1, 3 sort to 1, 3, 5; equal priorities compare as 0.
		/// </summary>
		private static int OrderByPriority(GITutorialStep x, GITutorialStep y)
		{
			if (x.Priority > y.Priority)
			{
				return 1;
			}
			
			if (x.Priority < y.Priority)
			{
				return -1;
			}

			return 0;
		}

		public TutorialStepData GetStepData(string itemId)
		{
			return _tutorialService.GetStepData(itemId);
		}

		private void SetUiBlocker(bool enable)
		{
			if (enable)
			{
				UIManagerUtils.LockUI(false);
			}
			else
			{
				UIManagerUtils.UnlockUI();
			}
		}

		private void StopSkipping()
		{
			_waitingSkipRequest = false;
			SetUiBlocker(false);
		}

		private void StartSkipping()
		{
			_waitingSkipRequest = true;
			SetUiBlocker(true);
		}

		/// <summary>
		/// Each intro step is skipped at most once per instance; the UI is locked until
		/// OnSkipCompleted or StopSkipping.
		/// </summary>
		private void SkipStep(PlayerItemTutorialStep step)
		{
			if(_skippedSteps.Contains(step.ItemId))
			{
				return;
			}

			_skippedLastStep = true;
			_skippedSteps.Add(step.ItemId);
			StartSkipping();
			_tutorialService.RequestTutorialStepSkip(step, OnSkipCompleted);
		}

		/// <summary>
		/// Ignored when skipping has already stopped; otherwise refreshes, so the update message is
		/// raised both by the rebuild and here.
		/// </summary>
		private void OnSkipCompleted()
		{
			if (!_waitingSkipRequest)
			{
				return;
			}

			Refresh();
			MessageRouter.RaiseMessage(default(TutorialUpdateMessage));
		}

		/// <summary>
		/// Ends any pending skip, enables manual claiming only after Initialize, and raises the
		/// finished message with the Basics type.
		/// </summary>
		private void SendCompleteMessage()
		{
			if (_waitingSkipRequest)
			{
				StopSkipping();
			}

			if (_initialized)
			{
				_collectionFacade.ManualClaimEnabled = true;
			}

			UpdateActivationConfigs();
			
			MessageRouter.RaiseMessage(new TutorialFinishedMessage(ETutorialStepType.Basics));
		}

		public static bool DisableTutorial
		{
			get { return false; }
			set { }
		}

		private const string _disableTutorialPlayerPrefsKey = "P3pe@disableTutorial";

		/// <summary>
		/// A marker is valid when its step, found by label, is completed for ActiveAfter or not
		/// completed for ActiveBefore. Completion is read from _playerSteps, so a step missing
		/// there counts as not completed. Each valid marker raises its activation message on every
		/// call.
		/// </summary>
		private void UpdateActivationConfigs()
		{
			ValidActivationConfigs.Clear();

			for (int i = 0; i < _tutorialConfig.MarkerConfig.Count; i++)
			{
				MarkerConfig markerCfg = _tutorialConfig.MarkerConfig[i];

				GITutorialStep step = _tutorialConfig.TutorialSteps.Find(e => e.Label == markerCfg.TutorialStep);
				if (step != null)
				{
					bool completed = _playerSteps.Exists(s => s.Completed && s.ItemId == step.Id);
					if ((markerCfg.ActivationCondition == MarkerConfig.EMarkerActivationCondition.ActiveAfter && completed) ||
					    (markerCfg.ActivationCondition == MarkerConfig.EMarkerActivationCondition.ActiveBefore && !completed))
					{
						ValidActivationConfigs.Add(markerCfg);
						MessageRouter.RaiseMessage(
							new TutorialMarkerActivatedMessage() {ActivatedMarker = markerCfg.Marker});
					}
				}
			}
		}

		/// <summary>
		/// Static check that reads source game items and inventory directly; any intro step without
		/// a completed player item, including one with no item at all, makes it true.
		/// </summary>
		public static bool HasIntroStepsAvailable()
		{
			ClientServices services = Frictionless.ServiceFactory.Instance.Resolve<ClientServices>();
			List<GIModel> list = services.Get<BaseGameItemService>().GetGameItemsSourceByType(GameItemType.TutorialStep);
			List<PlayerItem> playerItems = services.Get<IPlayerInventory>().GetItemsByType(EPlayerItemType.TutorialStep);

			for (int i = 0; i < list.Count; ++i)
			{
				if (((GITutorialStep) list[i]).StepType == ETutorialStepType.Intro)
				{
					bool completed = false;

					for (int j = 0; j < playerItems.Count; ++j)
					{
						if (playerItems[j].ItemId == list[i].Id)
						{
							PlayerItemTutorialStep pTStep = playerItems[j] as PlayerItemTutorialStep;
							completed = pTStep != null && pTStep.Completed;
							break;
						}
					}

					if (!completed)
					{
						return true;
					}
				}
			}

			return false;
		}
		
		/// <summary>
		/// True only after the on-rails tutorial is done and no step is running.
		/// </summary>
		public bool IsTutorialCompleted()
		{
			return !HasActiveStep && OnRailsTutorialCompleted;
		}
		
		public bool IsContextualActive()
		{
			return HasActiveStep && OnRailsTutorialCompleted;
		}

		/// <summary>
		/// True while a deep-link recovery target waits to be opened.
		/// </summary>
		public bool IsRecovery { get { return _stepRecoveryTarget != null; } }

		/// <summary>
		/// Only sets the flag; a target already stored is opened when Recover is called.
		/// </summary>
		public void ReadyToRecover()
		{
			_readyToRecover = true;
		}

		/// <summary>
		/// Applies the target's config, opens its deep link and clears the target so it runs only
		/// once.
		/// </summary>
		public void Recover()
		{
			if (_stepRecoveryTarget != null)
			{
				InitialConfig = _stepRecoveryTarget.Config;
				DeepLinkManager.Instance.OpenInternalLink(_stepRecoveryTarget.DeepLink, true);
				_stepRecoveryTarget = null;
			}
		}

		/// <summary>
		/// A marker found valid is latched into ActiveFeatureMarkers, so it stays active after
		/// ValidFeatureActivationConfigs is rebuilt.
		/// </summary>
		public bool IsFeatureMarkerActivated(string marker)
		{
			if (ActiveFeatureMarkers.Contains(marker))
			{
				return true;
			}

			FeatureMarkerConfig cfg = ValidFeatureActivationConfigs.Find(c => string.Equals(c.Marker, marker, System.StringComparison.Ordinal));

			if (cfg == null)
			{
				return false;
			}

			ActiveFeatureMarkers.Add(marker);

			return true;
		}

		/// <summary>
		/// currentSubstep is -1 from Refresh, 0 when a step starts and substep + 1 after
		/// AdvanceTutorial; a marker with TutorialStepConfig 2 becomes valid after
		/// AdvanceTutorial(1). Completed steps latch their markers directly.
		/// </summary>
		private void UpdateFeatureActivationConfigs(int currentSubstep)
		{
			ValidFeatureActivationConfigs.Clear();

			for (int i = 0; i < _tutorialConfig.FeatureMarkerConfig.Count; i++)
			{
				FeatureMarkerConfig markerCfg = _tutorialConfig.FeatureMarkerConfig[i];

				GITutorialStep gameItem = _tutorialConfig.TutorialSteps.Find(e => e.Label == markerCfg.TutorialStep);
				if (gameItem != null)
				{
					PlayerItemTutorialStep step = _playerSteps.Find(s => s.ItemId == gameItem.Id);

					if (step != null)
					{
						if (step.Completed)
						{
							ActiveFeatureMarkers.Add(markerCfg.Marker);
						}
						else if (HasActiveStep && CurrentStep.Label == markerCfg.TutorialStep && currentSubstep >= markerCfg.TutorialStepConfig)
						{
							ValidFeatureActivationConfigs.Add(markerCfg);
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks the full configured list, regardless of tutorial progress.
		/// </summary>
		public bool IsFeatureMarkerEnabledDuringTutorial(string marker)
		{
			return FeatureActivationConfigs.Exists(c => string.Equals(c.Marker, marker, System.StringComparison.Ordinal));
		}
	}
}
