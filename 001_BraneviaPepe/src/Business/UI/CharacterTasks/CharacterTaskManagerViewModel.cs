/*
 * Shows the character task slots and an action-points counter. OnShow subscribes to the task
 * system's slot updates, hands the slots to the list helper and draws the counter once, and OnHide
 * unsubscribes. Initialize must have resolved the task system before OnShow runs.
 */
using System.Linq;
using Branevia.Pepe.Business.Gameplay.CharacterTasks;
using Branevia.Pepe.Common.MVVM.Helpers;
using Branevia.Pepe.Common.MVVM;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CharacterTasks
{
    public class CharacterTaskManagerViewModel : InitializableViewModel
    {
        [SerializeField]
        private StaticViewModelsHelper _slotsListHelper = null;

        /// <summary>
        /// Format that receives the free points as {0} and the unlocked points as {1}.
        /// </summary>
        [SerializeField]
        private string _actionPointsFormat = "{0}/{1}";

        public PropertyBinding<string> ActionPoints = null;

        private CharacterTaskSystem _characterTaskSystem = null;

        protected override void Initialize()
        {
            _characterTaskSystem = ServiceFactory.Instance.Resolve<CharacterTaskSystem>();
        }

        public override void OnShow()
        {
            base.OnShow();
            _characterTaskSystem.OnTaskSlotsUpdated += UpdateActionPointsData;
            _slotsListHelper.SetData(_characterTaskSystem.TaskSlots.Cast<object>().ToList(), true);
            UpdateActionPointsData();
        }

        public override void OnHide()
        {
            base.OnHide();
            _characterTaskSystem.OnTaskSlotsUpdated -= UpdateActionPointsData;
            _slotsListHelper.OnHide();
        }

        private void UpdateActionPointsData()
        {
            // Busy and Complete slots count as used, and each slot that is not Locked counts
            // toward the total. Example: four slots, one each Locked, Busy, Complete and Empty,
            // give a total of 3 and 2 used, shown as 1/3.
            var usedActionPoints = _characterTaskSystem.TaskSlots.FindAll(
                slot => slot.CurrentState == CharacterTaskSlot.EStates.Busy || slot.CurrentState == CharacterTaskSlot.EStates.Complete).Count;
            var totalActionPoints = _characterTaskSystem.TaskSlots.FindAll(slot => slot.CurrentState != CharacterTaskSlot.EStates.Locked).Count;
            ActionPoints.Value = string.Format(_actionPointsFormat, totalActionPoints - usedActionPoints, totalActionPoints);
        }
    }
}
