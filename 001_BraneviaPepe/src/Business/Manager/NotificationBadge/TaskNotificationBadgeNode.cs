/*
 * Base for badges that reflect one character's task state, keyed by the character's game item id.
 * Derived classes decide the badge value in UpdateNotificationValue. That method runs once at
 * construction, whenever the task system reports a change for this character, and on inventory
 * updates that add Action items or remove anything. The listener added in the constructor is
 * removed in the finalizer.
 */
using Branevia.Pepe.Business.Gameplay.CharacterTasks;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using System.Collections.Generic;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public abstract class TaskNotificationBadgeNode : NotificationBadgeNode
    {
        protected CharacterDataInfo _character;
        protected CharacterTaskSystem _characterTaskSystem;

        public TaskNotificationBadgeNode(CharacterDataInfo character, CharacterTaskSystem characterTaskSystem)
            : base(character.GameItem.Id)
        {
            _character = character;
            _characterTaskSystem = characterTaskSystem;

            // This call dispatches to the derived override before the derived constructor's body
            // runs, so the override must not depend on state set there.
            UpdateNotificationValue();

            // The listener is registered under the character's game item id, and the finalizer
            // removes it with the same key.
            _characterTaskSystem.AddCharacterTasksListener(_character.GameItem.Id, UpdateNotificationValue);
        }

        ~TaskNotificationBadgeNode()
        {
            _characterTaskSystem.RemoveCharacterTasksListener(_character.GameItem.Id, UpdateNotificationValue);
        }

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
            if (newItems != null)
            {
                // Only new Action items count as new tasks. The early return keeps a single update
                // from recomputing twice when items are both added and removed.
                bool foundNewTask = newItems.Exists(item => item.Type == EPlayerItemType.Action);
                if (foundNewTask)
                {
                    UpdateNotificationValue();
                    return;
                }
            }
            if (removedItemIds != null && removedItemIds.Count > 0)
            {
                UpdateNotificationValue();
            }
        }

        /// <summary>
        /// Determines if it is possible for the character to have any tasks at all.
        /// </summary>
        /// <returns>Returns true if it is, or false otherwise</returns>
        protected bool CanHaveTask()
        {
            // Both conditions are required. An unlocked character without a house gives false.
            return _character.Unlocked && _character.HasHouse();
        }

        protected abstract void UpdateNotificationValue();
    }
}
