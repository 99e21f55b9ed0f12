/*
 * Binds one CharacterTask to UI properties and sends the start, speed-up and claim actions to
 * CharacterTaskSystem. SetData stores the task and calls UpdateData, which copies task fields into
 * the bindings, requests rewards and resets the countdown clock. While the view is shown, OnShow
 * and OnHide register and remove UpdateData as a listener for the task and its character, so
 * changes from the system refresh the view. A state change on the same task is held back as a
 * transition until OnReadyToChangeData applies it. Each action records which confirmation it
 * awaits, and HandleFeedbacks plays a voice-over once the task reaches the matching state.
 */
using Frictionless;
using Branevia.Pepe.Business.Gameplay.CharacterTasks;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using Branevia.Pepe.Business.Gameplay.StoreLink;
using Branevia.Pepe.Business.Loading;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.Audio;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;
using Branevia.UI.Base;
using System;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CharacterTasks
{
    public class CharacterTaskViewModel : InitializableViewModel
    {
        /// <summary>
        /// Receives the reward list from OnRewardsReceived; OnTransition clears it by passing null.
        /// </summary>
        [SerializeField] private ViewModel _rewardsViewModel;
        /// <summary>
        /// Voice-over prefixes passed to PlayVoiceOver together with the task's character name.
        /// </summary>
        [SerializeField] private string _characterTaskStartVOPrefix = "mission_start";
        [SerializeField] private string _characterTaskCompleteVOPrefix = "mission_complete";
        /// <summary>
        /// Formatted with the localized building name as {0}; the upgrade key below also gets the
        /// minimum level as {1}.
        /// </summary>
        [SerializeField] private string _restoreBuildingToUnlockLocalizationKey = "restore_building_to_unlock";
        [SerializeField] private string _upgradeBuildingToUnlockLocalizationKey = "upgrade_building_to_unlock";
        [SerializeField] private string _startMissionSfx = "sfx_ui_button_select_gomission";
        [SerializeField] private string _defaultButtonSfx = "sfx_ui_button_select_default";

        public PropertyBinding<CharacterTask.EState> CurrentState;
        public PropertyBinding<string> TaskName;
        public PropertyBinding<int> UnlockLevel;
        public PropertyBinding<string> TaskDuration;
        public PropertyBinding<int> StartCost;
        public PropertyBinding<int> SpeedUpCost;
        public PropertyBinding<bool> IsInTransitionState;
        public PropertyBinding<bool> IsInteractable;
        public PropertyBinding<bool> IsWaitingResponse;
        public PropertyBinding<bool> WaitingRewardRequest;
        public PropertyBinding<string> LockedCustomMessage;
        public PropertyBinding<string> TaskType;
        private CharacterTaskSystem _characterTaskSystem;
        private IAudioPlayerFacade _audioPlayerFacade;
        private IMessageRouter _messageRouter;
        private GlobalTimeFacade _globalTimeFacade;

        private CharacterTask _task;
        /// <summary>
        /// Task whose state was last fully applied; UpdateData compares it with _task to tell a
        /// state change on the same task from a newly assigned task.
        /// </summary>
        private CharacterTask _lastTask;

        private AutomaticClockHelper _clockHelper;

        /// <summary>
        /// Server time before which Update skips recomputing the speed-up cost.
        /// </summary>
        private float _nextTime;
        private CharacterTask.EState _currentState;

        /// <summary>
        /// Set by StartTask, SpeedUpTask and ClaimTask, then read and cleared by HandleFeedbacks.
        /// </summary>
        private EFeedbackState _currentFeedbackState;

        private LocalizationService _localizationService;

        protected override void Initialize()
        {
            _characterTaskSystem = ServiceFactory.Instance.Resolve<CharacterTaskSystem>();
            _audioPlayerFacade = ServiceFactory.Instance.Resolve<IAudioPlayerFacade>();
            _messageRouter = ServiceFactory.Instance.Resolve<IMessageRouter>();
            _globalTimeFacade = ServiceFactory.Instance.Resolve<GlobalTimeFacade>();
            _localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
            // The clock helper receives the TaskDuration binding and UpdateData as its callback.
            _clockHelper = new AutomaticClockHelper(TaskDuration, UpdateData);
        }

        public override void OnShow()
        {
            base.OnShow();

            // Without a task or character id no listeners are added; OnHide uses the same guard so
            // that adds and removes stay paired.
            if (_task == null || string.IsNullOrEmpty(_task.CharacterId))
                return;

            _characterTaskSystem.AddCharacterTaskListener(_task.Id, UpdateData);
            _characterTaskSystem.AddCharacterTasksListener(_task.CharacterId, UpdateData);
        }

        public override void OnTransition()
        {
            base.OnTransition();
            // Repeats OnShow's listener registration and empties the rewards view.
            OnShow();
            _rewardsViewModel.SetData(null);
        }

        public override void OnHide()
        {
            base.OnHide();

            if (_task == null || string.IsNullOrEmpty(_task.CharacterId))
                return;

            _characterTaskSystem.RemoveCharacterTaskListener(_task.Id, UpdateData);
            _characterTaskSystem.RemoveCharacterTasksListener(_task.CharacterId, UpdateData);
        }

        public override void SetData(object data)
        {
            base.SetData(data);

            // `as` yields null when data is not a CharacterTask.
            _task = data as CharacterTask;
            UpdateData();
        }

        public override void ResetData(object data)
        {
            base.ResetData(data);
            // Routes through SetData so that a reset also refreshes every binding.
            SetData(data);
        }

        private void UpdateData()
        {
            IsInteractable.Value = !_task.IsInTransitionState;
            IsWaitingResponse.Value = _task.CurrentState == CharacterTask.EState.Claiming
                                      || _task.CurrentState == CharacterTask.EState.SpeedingUp;
            // Holds back a state change only when the task is the same as before. Example: binding
            // Startable and task Starting on the same task gives true, so nothing else updates;
            // binding Starting and task Started is exempt and is applied at once; a different task
            // is never held back.
            IsInTransitionState.Value = (CurrentState.Value != _task.CurrentState) &&
                                        ((CurrentState.Value != CharacterTask.EState.Starting || _task.CurrentState != CharacterTask.EState.Started)) &&
                                         _task == _lastTask;
            // While in transition the other bindings, the rewards and the clock keep their old
            // values until OnReadyToChangeData runs.
            if (IsInTransitionState.Value) return;

            // Recorded so that later updates on this task can be recognized as transitions.
            _lastTask = _task;
            CurrentState.Value = _task.CurrentState;
            TaskName.Value = _task.Name;

            UnlockLevel.Value = _task.HouseMinimumLevel;

            var duration = _task.GetRemainingTimeInSecs(_globalTimeFacade.ServerTime());
            // The remaining time is read as milliseconds when formatted: 90000 gives 00:01:30.
            TaskDuration.Value = TimeSpan.FromMilliseconds(duration).ToString();
            StartCost.Value = _task.ActionAllocationPointsCost;
            TaskType.Value = _task.Type.ToString().ToUpper();
            // Set before the request and cleared in OnRewardsReceived; every applied update issues
            // a new reward request.
            WaitingRewardRequest.Value = true;
            _characterTaskSystem.RequestRewards(_task, OnRewardsReceived);

            // Stopped and reset on every applied update, so only a task in Started state has a
            // running countdown.
            _clockHelper.Stop();
            _clockHelper.SetRemainingTime(duration);

            if (_task.CurrentState == CharacterTask.EState.Started)
            {
                _clockHelper.Start();
            }

            // LockedCustomMessage is only written in this state and otherwise keeps its previous
            // value.
            if (_task.CurrentState == CharacterTask.EState.LockedByBuildingLevel)
            {
                var localizedBuildingName = _localizationService.Localize(_task.BuildingName);

                // Level 1 or lower gives the restore message; for example, level 3 gives the
                // upgrade message with the building name and 3.
                LockedCustomMessage.Value = _task.HouseMinimumLevel <= 1
                    ? string.Format(_localizationService.Localize(_restoreBuildingToUnlockLocalizationKey), localizedBuildingName)
                    : string.Format(_localizationService.Localize(_upgradeBuildingToUnlockLocalizationKey), localizedBuildingName, _task.HouseMinimumLevel);
            }

            // Feedback is checked only after an applied update, never during a held-back
            // transition.
            HandleFeedbacks();
        }

        public void OnReadyToChangeData()
        {
            // Copying the task's state first makes UpdateData's transition check false, so the
            // pending change is applied in full.
            CurrentState.Value = _task.CurrentState;
            UpdateData();
        }

        private void OnRewardsReceived(Core.PepePlatform.Facade.GenericInfoButton.RewardInfoList rewardList)
        {
            _rewardsViewModel.SetData(rewardList);
            WaitingRewardRequest.Value = false;
        }

        /// <summary>
        /// Runs every frame but recomputes the speed-up cost at most once per server-time unit, and
        /// only while the task is Started.
        /// </summary>
        private void Update()
        {
            var time = _globalTimeFacade.ServerTime();
            if (_task == null || _task.CurrentState != CharacterTask.EState.Started || _nextTime > time)
                return;

            _nextTime = time + 1;
            SpeedUpCost.Value = _task.GetSpeedUpCost(_globalTimeFacade.ServerTime());
        }

        public void StartTask()
        {
            var freeSlotsCount = _characterTaskSystem.AvailableSlotsCount;
            // With no free slots the not-enough-action-points state opens, the default sound
            // plays, and no start request is sent.
            if (freeSlotsCount <= 0)
            {
                UIManager.Instance.ChangeState("NOT_ENOUGH_ACTION_POINTS");
                _audioPlayerFacade.Play2D(_defaultButtonSfx, false);
                return;
            }

            _audioPlayerFacade.Play2D(_startMissionSfx, false);
            // Recorded before the request; HandleFeedbacks plays the start voice-over once an
            // update shows the task Started.
            _currentFeedbackState = EFeedbackState.WaitingStartConfirmation;
            _characterTaskSystem.StartCharacterTask(_task);
        }

        public void SpeedUpTask()
        {
            // When the speed-up is not allowed, the player is sent to the store for the task's
            // speed-up recipe and no request is made.
            if (!_characterTaskSystem.CanSpeedUpCharacterTask(_task))
            {
                ServiceFactory.Instance.Resolve<StoreLinkFacade>().LinkToStore(_task.SpeedUpRecipe);
                return;
            }

            _currentFeedbackState = EFeedbackState.WaitingSpeedUpConfirmation;
            _characterTaskSystem.SpeedUpCharacterTask(_task);
        }

        public void ClaimTask()
        {
            _currentFeedbackState = EFeedbackState.WaitingClaimConfirmation;
            _characterTaskSystem.ClaimCharacterTask(_task);
        }

        /// <summary>
        /// Plays a voice-over only when the awaited action's result state appears; otherwise the
        /// awaited state is kept so that a later update can match it. Both speed-up and claim count
        /// a return to Startable as completion.
        /// </summary>
        private void HandleFeedbacks()
        {
            string feedback = null;

            switch (_currentFeedbackState)
            {
                case EFeedbackState.WaitingStartConfirmation:
                    if (_task.CurrentState == CharacterTask.EState.Started)
                        feedback = _characterTaskStartVOPrefix;
                    break;
                case EFeedbackState.WaitingSpeedUpConfirmation:
                    if (_task.CurrentState == CharacterTask.EState.Startable)
                        feedback = _characterTaskCompleteVOPrefix;
                    break;
                case EFeedbackState.WaitingClaimConfirmation:
                    if (_task.CurrentState == CharacterTask.EState.Startable)
                        feedback = _characterTaskCompleteVOPrefix;
                    break;
                case EFeedbackState.None:
                default:
                    return;
            }

            if (string.IsNullOrEmpty(feedback))
                return;

            // The character is announced as selected before its voice-over plays.
            _messageRouter.RaiseMessage(new CityBuilderCharacterSelectedMessage() { ItemId = _task.CharacterId });
            _audioPlayerFacade.PlayVoiceOver(feedback, _task.CharacterName);

            // Cleared so that each action triggers at most one voice-over.
            _currentFeedbackState = EFeedbackState.None;
        }

        private enum EFeedbackState
        {
            None,
            WaitingStartConfirmation,
            WaitingSpeedUpConfirmation,
            WaitingClaimConfirmation
        }
    }
}
