/*
 * Queues a home-screen state change at prioritized priority. It stays invalid during the tutorial
 * and while any active UI state lies outside the allowed list.
 */
using Branevia.Pepe.Business.UI;
using System.Collections.Generic;
using Branevia.UI.Base;

namespace Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands
{
    public class BattleModesChangeStateCommand : ChangeStateFromHomeScreenCommand
    {
        private static readonly List<string> _validStates = new List<string>
            {UIStates.HOME, "LOADING_01", UIStates.LOADING_ROADRUNNER};

        public BattleModesChangeStateCommand(string uiState) : base(uiState, EQueuePriority.PrioritizedChangeUiState, true)
        {
        }

        public override bool IsValid()
        {
            // Every currently active state must be in _validStates; with no active states, only
            // the base tutorial check applies.
            for (var i = 0; i < UIManager.Instance.CurrentStates.Count; i++)
            {
                if (!_validStates.Contains(UIManager.Instance.CurrentStates[i]))
                {
                    return false;
                }
            }

            return base.IsValid();
        }
    }
}
