/*
 * Drives the status badge above a city character. From the character's house and task-slot state
 * it picks one of four statuses, each with a tap action: Homeless, Available, InProgress or
 * Collect. It then decides whether the badge is visible. SetEntityItemId looks up the character
 * data and Start runs the first update from it. After that the badge is rebuilt when a
 * new-building message arrives, when the task system reports slot changes, or when the
 * house-notification facade changes state. The subscriptions made in Awake are removed in
 * OnDestroy.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CharacterTasks;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Characters;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.CityBuilder;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CityBuilding
{
    public class CityEventStatusItemCharacter : CityEventStatusItem
    {
        /// <summary>
        /// Final visibility of the badge, always written from GetNotificationActiveState.
        /// </summary>
        public PropertyBinding<bool> IsCharacterNotificationActive;

        private CharacterDataInfo _characterDataInfo;
        private CharacterTaskSystem _characterTaskSystem;
        private HousesNotificationFacade _houseNotificationFacade;
        /// <summary>
        /// Found on a parent object; the Homeless, Available and InProgress badges use it to select
        /// the character.
        /// </summary>
        private CityCharacterControl _charControl;

        protected override void Awake()
        {
            base.Awake();
            _charControl = GetComponentInParent<CityCharacterControl>();

            _characterTaskSystem = ServiceFactory.Instance.Resolve<CharacterTaskSystem>();
            _houseNotificationFacade = ServiceFactory.Instance.Resolve<HousesNotificationFacade>();

            MessageRouter.AddListener<NewBuildingReadyMessage>(OnNewBuildingReadyMessageReceived);
            _characterTaskSystem.OnTaskSlotsUpdated += UpdateNotificationState;
            _houseNotificationFacade.OnNotificationStateChanged += OnNotificationStateChanged;

        }

        protected override void Start()
        {
            base.Start();
            // With no item id there is no character data, so the badge is simply switched off.
            if (string.IsNullOrEmpty(_entityItemId))
                NotificationReady.Value = false;
            else
            {
                UpdateNotificationState();
            }

        }

        /// <summary>
        /// The badge is visible only if all of these hold. Notifications are not force-disabled and
        /// the badge is ready. Either no house notification is showing, or this character is known
        /// and has no house. An Available badge also needs at least one free slot. Example: while a
        /// house notification shows, a homeless character's badge can still appear, but an
        /// Available badge with AvailableSlotsCount 0 stays hidden.
        /// </summary>
        private bool GetNotificationActiveState()
        {
            if (_houseNotificationFacade.ForceDisableNotifications)
            {
                return false;
            }

            return NotificationReady.Value &&
                   (!_houseNotificationFacade.IsShowingNotification ||
                    _characterDataInfo != null && !_characterDataInfo.HasHouse()) &&
                   (EventType.Value != ECityEventStatus.Available ||
                    EventType.Value == ECityEventStatus.Available && _characterTaskSystem.AvailableSlotsCount > 0);
        }

        /// <summary>
        /// Visibility is recomputed on every enable, so facade or slot-count changes made while the
        /// object was inactive are picked up.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            IsCharacterNotificationActive.Value = GetNotificationActiveState();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            MessageRouter.RemoveListener<NewBuildingReadyMessage>(OnNewBuildingReadyMessageReceived);
            if (_characterTaskSystem != null)
                _characterTaskSystem.OnTaskSlotsUpdated -= UpdateNotificationState;
            if (_houseNotificationFacade != null)
                _houseNotificationFacade.OnNotificationStateChanged -= OnNotificationStateChanged;
        }

        public override void SetEntityItemId(string itemId)
        {
            base.SetEntityItemId(itemId);
            // Must run before Start, because UpdateNotificationState needs _characterDataInfo
            // to compute the badge.
            _characterDataInfo = ServiceFactory.Instance.Resolve<CharacterFacade>().GetCharacterByGameItemId(itemId);
        }

        private void OpenActionDialog()
        {
            _charControl.SelectCharacter();
        }

        /// <summary>
        /// Tap action of the Collect badge: claims the first task of this character that is in the
        /// Claimable state, and does nothing if none is found.
        /// </summary>
        private void ClaimTask()
        {
            CharacterTask claimableCharacterTask = _characterTaskSystem.GetCharacterTasks(_characterDataInfo.GameItem.Id)
                .Find(task => task.CurrentState == CharacterTask.EState.Claimable);

            if (claimableCharacterTask != null)
                _characterTaskSystem.ClaimCharacterTask(claimableCharacterTask);
        }


        /// <summary>
        /// The message contents are ignored; any new building simply triggers a full rebuild of the
        /// status.
        /// </summary>
        private void OnNewBuildingReadyMessageReceived(NewBuildingReadyMessage obj)
        {
            UpdateNotificationState();
        }

        private void OnNotificationStateChanged(bool state)
        {
            UpdateNotificationState();
        }

        /// <summary>
        /// Does nothing until SetEntityItemId has found character data.
        /// </summary>
        private void UpdateNotificationState()
        {
            if (_characterDataInfo == null)
                return;

            if (_characterDataInfo.HasHouse())
            {
                // If several slots hold tasks of this character, the loop keeps the last one.
                CharacterTaskSlot taskSlot = null;
                
                for(int i = 0, size = _characterTaskSystem.TaskSlots.Count; i < size; i++)
                {
                    if (_characterTaskSystem.TaskSlots[i].Task == null)
                    {
                        continue;
                    }
                    
                    if (_characterTaskSystem.TaskSlots[i].Task.CharacterId == _characterDataInfo.GameItem.Id)
                    {
                        taskSlot = _characterTaskSystem.TaskSlots[i];
                    }
                }
                
                if (taskSlot != null)
                {
                    // Slot states other than Busy and Complete set no new status, so the badge
                    // keeps whatever status it had before.
                    switch (taskSlot.CurrentState)
                    {
                        case CharacterTaskSlot.EStates.Busy:
                            SetNotification(ECityEventStatus.InProgress, 0, OpenActionDialog, true);
                            break;
                        case CharacterTaskSlot.EStates.Complete:
                            SetNotification(ECityEventStatus.Collect, 0, ClaimTask, true);
                            break;
                    }
                }
                else
                    SetNotification(ECityEventStatus.Available, 0, OpenActionDialog, true);
            }
            else
                SetNotification(ECityEventStatus.Homeless, 0, OpenActionDialog, true);

            // Recomputed at the end of every update that has character data, including when the
            // switch matched no case.
            IsCharacterNotificationActive.Value = GetNotificationActiveState();
        }
    }
}
