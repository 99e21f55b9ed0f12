namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    using Branevia.Pepe.Business.Gameplay.CharacterTasks;
    using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;

    /// <summary>
    /// Badge for a character whose task is complete and waiting to be claimed: 1 when one of the
    /// task slots holds this character's task in the Complete state, otherwise 0 (always 0 for a character that can have
    /// no task: locked, or without its house).
    /// </summary>
    public class ReadyToClaimTaskNotificationBadgeNode : TaskNotificationBadgeNode
    {
        public ReadyToClaimTaskNotificationBadgeNode(CharacterDataInfo character, CharacterTaskSystem characterTaskSystem) : base(character, characterTaskSystem)
        {
        }

        protected override void UpdateNotificationValue()
        {
            _notificationValue = 0;
            if (!CanHaveTask())
            {
                return;
            }

            foreach (CharacterTaskSlot characterTaskSlot in _characterTaskSystem.TaskSlots)
            {
                if (characterTaskSlot.CurrentState == CharacterTaskSlot.EStates.Complete
                    && characterTaskSlot.Task != null
                    && characterTaskSlot.Task.CharacterId == _character.PlayerItem.ItemId)
                {
                    _notificationValue = 1;
                    return;
                }
            }
        }
    }
}
