/*
 * Routes task-update notifications to callbacks registered per character id and per task id, plus
 * one global event. Callbacks for one key are combined into a single multicast delegate, and
 * removing the last one drops the key. DispatchCharacterTasksUpdated gathers the delegates that
 * match each task's character id and task id and drops duplicates. It schedules each remaining
 * delegate for the next frame through EventProxy instead of calling it at once.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.CharacterTasks;
using Branevia.Util;

namespace Branevia.Pepe.Business.UI.CharacterTasks
{
    public class CharacterTaskListener : ICharacterTaskListener
    {
        private Dictionary<string, Action> _listenersByCharacter = new Dictionary<string, Action>();
        private Dictionary<string, Action> _listenersByCharacterTask = new Dictionary<string, Action>();

        /// <summary>
        /// Scratch list reused across dispatches and cleared at the start of each one.
        /// </summary>
        private List<Action> _callbackList = new List<Action>();


        public event Action OnCharacterTasksUpdated;

        public void AddCharacterTaskListener(string characterTaskId, Action callback)
        {
            if (_listenersByCharacterTask.ContainsKey(characterTaskId)) {
                _listenersByCharacterTask[characterTaskId] += callback;
            } else {
                _listenersByCharacterTask.Add(characterTaskId, callback);
            }
        }

        public void RemoveCharacterTaskListener(string characterTaskId, Action callback)
        {
            if (_listenersByCharacterTask.ContainsKey(characterTaskId)) {
                _listenersByCharacterTask[characterTaskId] -= callback;
                // Delegate subtraction yields null once the last callback is removed, so the key
                // is dropped instead of keeping a null entry.
                if (_listenersByCharacterTask[characterTaskId] == null) {
                    _listenersByCharacterTask.Remove(characterTaskId);
                }
            }
        }

        public void AddCharacterTasksListener(string characterId, Action callback)
        {
            if (_listenersByCharacter.ContainsKey(characterId)) {
                _listenersByCharacter[characterId] += callback;
            } else {
                _listenersByCharacter.Add(characterId, callback);
            }
        }

        public void RemoveCharacterTasksListener(string characterId, Action callback)
        {
            if (_listenersByCharacter.ContainsKey(characterId)) {
                _listenersByCharacter[characterId] -= callback;
                if (_listenersByCharacter[characterId] == null) {
                    _listenersByCharacter.Remove(characterId);
                }
            }
        }

        public void DispatchCharacterTasksUpdated(List<CharacterTask> characterTasks)
        {
            if (OnCharacterTasksUpdated != null) {
                // The global event is scheduled once per dispatch, even when the task list is
                // empty.
                EventProxy.InvokeNextFrame(OnCharacterTasksUpdated);
            }

            _callbackList.Clear();
            // Example: two tasks of character A each find A's delegate, but the Contains check in
            // AddCallbackToList queues it only once.
            foreach (var characterTask in characterTasks) {
                if (_listenersByCharacter.TryGetValue(characterTask.CharacterId, out var listeners)) {
                    AddCallbackToList(listeners, ref _callbackList);
                }

                if (_listenersByCharacterTask.TryGetValue(characterTask.Id, out var characterTaskListeners)) {
                    AddCallbackToList(characterTaskListeners, ref _callbackList);
                }
            }

            foreach (var callback in _callbackList) {
                EventProxy.InvokeNextFrame(callback);
            }
        }

        private void AddCallbackToList(Action callback, ref List<Action> _callbackList)
        {
            // Contains compares delegates by value, so the same combined delegate reached through
            // several tasks is queued once, and a null delegate is skipped.
            if (callback != null && !_callbackList.Contains(callback)) {
                _callbackList.Add(callback);   
            }
        }
    }
}
