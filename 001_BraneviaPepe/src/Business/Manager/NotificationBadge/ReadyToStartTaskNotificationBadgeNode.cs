/*
 * Sets a badge value of 1 when the character may take a task, some task slot is empty and no slot
 * holds this character's task; otherwise 0.
 */
namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    using Branevia.Pepe.Business.Gameplay.CharacterTasks;
    using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;

    public class ReadyToStartTaskNotificationBadgeNode : TaskNotificationBadgeNode
    {
        public ReadyToStartTaskNotificationBadgeNode(CharacterDataInfo character, CharacterTaskSystem characterTaskSystem) : base(character, characterTaskSystem)
        {
        }

        protected override void UpdateNotificationValue()
        {
            if (!CanHaveTask())
            {
                // A character that cannot have a task clears the badge without scanning slots.
                _notificationValue = 0;
                return;
            }

            bool hasEmptySlots = false;
            bool hasPendingTask = false;

            foreach (CharacterTaskSlot characterTaskSlot in _characterTaskSystem.TaskSlots)
            {
                if (characterTaskSlot.CurrentState == CharacterTaskSlot.EStates.Empty)
                {
                    hasEmptySlots = true;
                }

                // A slot's task counts for this character whatever the slot's state, so it
                // suppresses the badge.
                if (characterTaskSlot.Task != null && characterTaskSlot.Task.CharacterId == _character.PlayerItem.ItemId)
                {
                    hasPendingTask = true;
                }
            }

            // Example: one empty slot plus another holding this character's task gives 0.
            _notificationValue = hasEmptySlots && !hasPendingTask ? 1 : 0;
        }
    }
}
