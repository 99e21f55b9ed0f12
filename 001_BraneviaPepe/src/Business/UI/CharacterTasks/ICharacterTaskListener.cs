/*
 * Callbacks are added and removed per action id or per character id, through matching Add and
 * Remove pairs, and a separate OnCharacterTasksUpdated event fires with no arguments.
 */
using System;
using Pepe.Client.Services.Transport.character;

namespace Branevia.Pepe.Business.UI.CharacterTasks
{
    public interface ICharacterTaskListener
    {
        void AddCharacterTaskListener(string actionId, Action callback);
        void AddCharacterTasksListener(string characterId, Action callback);
        event Action OnCharacterTasksUpdated;
        void RemoveCharacterTaskListener(string actionId, Action callback);
        void RemoveCharacterTasksListener(string characterId, Action callback);
    }
}
