/*
 * Binds one task slot. SetData takes a CharacterTaskSlot, and UpdateData, which also runs on each
 * slot update while the view is shown, publishes the slot state and the character of its task.
 * When the slot's task object changes, UpdateData only raises IsChangingTask and returns.
 * OnChangedData runs UpdateData again only in that state, and that second pass fills in the new
 * data. OnClicked turns the slot state into a hint message or a character selection message.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using Branevia.Pepe.Business.Gameplay.CharacterTasks;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CharacterTasks
{
    public class CharacterTaskSlotViewModel : InitializableViewModel
    {
        public PropertyBinding<GICharacter> ActionCharacter;
        public PropertyBinding<int> CurrentState;
        public PropertyBinding<int> CharacterEvolutionLevel;
        public PropertyBinding<bool> IsChangingTask;

        [SerializeField]
        private CharacterTaskNotificationMessageViewModel _notificationViewModel = null;

        [SerializeField]
        private Transform _notificationRoot = null;

        private CharacterTaskSlot _taskSlot = null;
        private CharacterFacade _characterFacade = null;
        private GameItemFacade _gameItemFacade = null;
        private InventoryFacade _inventoryFacade = null;
        private CharacterTaskSystem _characterTaskSystem = null;

        /// <summary>
        /// Task seen by the last UpdateData, compared by reference to detect a task change.
        /// </summary>
        private CharacterTask _currentTask = null;


        protected override void Initialize()
        {
            _characterFacade = ServiceFactory.Instance.Resolve<CharacterFacade>();
            _gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
            _characterTaskSystem = ServiceFactory.Instance.Resolve<CharacterTaskSystem>();
        }

        public override void OnShow()
        {
            base.OnShow();
            _characterTaskSystem.OnTaskSlotsUpdated += UpdateData;
        }

        public override void OnHide()
        {
            base.OnHide();
            _characterTaskSystem.OnTaskSlotsUpdated -= UpdateData;
        }

        public override void SetData(object data)
        {
            base.SetData(data);

            _taskSlot = data as CharacterTaskSlot;
            if (_taskSlot == null) {
                // A non-slot payload leaves _taskSlot null and the bindings unchanged.
                return;
            }

            UpdateData();
        }

        private void UpdateData()
        {
            // Example: the task changes from A to B. The first call sets IsChangingTask to true,
            // stores B and returns. The next call sees B twice, clears the flag and updates the
            // bindings.
            IsChangingTask.Value = _currentTask != _taskSlot.Task;
            _currentTask = _taskSlot.Task;

            // The returning call leaves the state and character untouched, so the old values stay
            // bound during the change.
            if (IsChangingTask.Value) {
                return;
            }

            // Update character data
            if (_taskSlot.Task != null) {
                // A slot with no task keeps the character bound before. The evolution level is
                // looked up on each update so that an evolution of the same character is detected.
                var currentEvolutionLevel = _characterFacade.GetCharacterByGameItemId(_taskSlot.Task.CharacterId).PlayerItem.EvolutionLevel;
                // The character is rebound only when none is set, a different character took the
                // task, or its evolution level changed.
                if (ActionCharacter.Value == null || _taskSlot.Task.CharacterId != ActionCharacter.Value.Id || CharacterEvolutionLevel.Value != currentEvolutionLevel) {
                    ActionCharacter.Value = _gameItemFacade.GetGameItemById(_taskSlot.Task.CharacterId, GameItemType.Unknown) as GICharacter;
                    CharacterEvolutionLevel.Value = currentEvolutionLevel;
                }
            }

            // The slot state enum is published as an int.
            CurrentState.Value = (int)_taskSlot.CurrentState;
        }

        public void OnChangedData()
        {
            if (!IsChangingTask.Value) {
                return;
            }

            UpdateData();
        }

        public void OnClicked()
        {
            // Relies on SetData having set _taskSlot; the Busy and Complete branch also needs
            // _currentTask from an earlier UpdateData.
            switch (_taskSlot.CurrentState) {
                case CharacterTaskSlot.EStates.Empty:
                    _notificationViewModel.ShowFindToonMessage(_notificationRoot);
                    break;

                case CharacterTaskSlot.EStates.Locked:
                    // Locked slots show the player level needed to unlock them.
                    _notificationViewModel.ShowRequiredLevelMessage(_notificationRoot, _taskSlot.RequiredPlayerLevelToUnlock);
                    break;

                case CharacterTaskSlot.EStates.Busy:
                case CharacterTaskSlot.EStates.Complete:
                    // Uses the task stored by the last UpdateData, not the slot's current task.
                    MessageRouter.RaiseMessage(new CityBuilderCharacterSelectedMessage {
                        ItemId = _currentTask.CharacterId
                    });
                    break;
            }
        }
    }
}
