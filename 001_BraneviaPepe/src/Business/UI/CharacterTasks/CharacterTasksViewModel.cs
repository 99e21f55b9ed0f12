/*
 * Shows the short, medium and long task of one character in a fixed three-entry list. SetData
 * accepts a player item id only if that character exists, and each update rebuilds the three
 * entries from the task system. While the view is shown, a listener keyed by that id triggers the
 * same update. The list instance is created once in Initialize and edited in place, so a forced
 * notification tells the bindings to refresh.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.CharacterTasks;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;

namespace Branevia.Pepe.Business.UI.CharacterTasks
{
    public class CharacterTasksViewModel : InitializableViewModel
    {
        /// <summary>
        /// Shared placeholder for each empty position, compared by reference when the entries are
        /// replaced.
        /// </summary>
        private readonly static CharacterTask _emptyTask = new CharacterTask();

        public PropertyBinding<List<CharacterTask>> CharacterTasks;

        private CharacterTaskSystem _characterTaskSystem = null;

        private CharacterFacade _characterFacade = null;

        private string _characterId;

        /// <summary>
        /// Shows whether a listener is registered, so SetData knows whether to move it when the id
        /// changes.
        /// </summary>
        private bool _isListening;

        private List<CharacterTask> _characterTasks;

        protected override void Initialize()
        {
            _characterTaskSystem = ServiceFactory.Instance.Resolve<CharacterTaskSystem>();
            _characterFacade = ServiceFactory.Instance.Resolve<CharacterFacade>();

            // Starts with three placeholders so that indexes 0, 1 and 2 always exist.
            CharacterTasks.Value = _characterTasks = new List<CharacterTask> { _emptyTask, _emptyTask, _emptyTask };
        }

        public override void OnShow()
        {
            base.OnShow();
            // A listener is registered under the current id; if SetData changes the id while
            // visible, the registration is moved to the new id.
            _characterTaskSystem.AddCharacterTasksListener(_characterId, UpdateData);
            _isListening = true;
        }

        public override void OnHide()
        {
            base.OnHide();
            _characterTaskSystem.RemoveCharacterTasksListener(_characterId, UpdateData);
            _isListening = false;
        }

        public override void OnTransition()
        {
            base.OnTransition();
            // A transition registers the listener again by running OnShow, which also runs the
            // base OnShow.
            OnShow();
        }

        public override void ResetData(object data)
        {
            base.ResetData(data);
            SetData(data);
        }

        public override void SetData(object data)
        {
            base.SetData(data);

            var characterId = data as string;
            // An empty, non-string or unknown id keeps the previous id, but UpdateData still runs
            // for it.
            if (!string.IsNullOrEmpty(characterId) && _characterFacade.GetCharacterByPlayerItemId(characterId) != null) {
                // The listener is moved only while the view is shown; when it is hidden, OnShow
                // registers under the new id later.
                if (_isListening && _characterId != characterId) {
                    _characterTaskSystem.RemoveCharacterTasksListener(_characterId, UpdateData);
                    _characterTaskSystem.AddCharacterTasksListener(characterId, UpdateData);
                }
                _characterId = characterId;
            }
            UpdateData();
        }

        private void UpdateData()
        {
            UpdateCharacterTasks(_characterTaskSystem.GetCharacterTasks(_characterId));
        }

        private void UpdateCharacterTasks(List<CharacterTask> characterTasks)
        {
            // Tasks locked by an upgrade are left out, so their position shows the placeholder.
            var activeCharacterTasks = characterTasks.FindAll(item => item.CurrentState != CharacterTask.EState.LockedByBeingUpgrade);

            // Find returns the first match, so if there are two short tasks only the first is
            // shown.
            var shortTask = activeCharacterTasks.Find(task => task.Type == GIAction.EActionType.Short) ?? _emptyTask;
            var mediumTask = activeCharacterTasks.Find(task => task.Type == GIAction.EActionType.Medium) ?? _emptyTask;
            var longTask = activeCharacterTasks.Find(task => task.Type == GIAction.EActionType.Long) ?? _emptyTask;

            if (_characterTasks[0] != shortTask) {
                _characterTasks[0] = shortTask;
            }

            if (_characterTasks[1] != mediumTask) {
                _characterTasks[1] = mediumTask;
            }

            if (_characterTasks[2] != longTask) {
                _characterTasks[2] = longTask;
            }
            // The same list instance stays bound, so the change is signalled here explicitly, even
            // when no entry changed.
            CharacterTasks.ForceBindingNotification();
        }
    }
}
