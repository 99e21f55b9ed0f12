using System;
using System.Collections.Generic;
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.InputHandler
{
    /// <summary>
    /// The input of the battle view without a scene: every turn it answers at once with the
    /// attacker's first available skill on the first valid target.
    /// </summary>
    public class DebugInputHandler : IInputHandler
    {
        public event Action<PrankCharacter, string> OnInput;

        public void WaitForInput(PrankModel prankModel, PrankCharacter attacker, IList<PrankCharacter> validTargets, IList<PrankCharacter> tauntTargets, IList<PrankCharacter> stealthTargets)
        {
            var availableSkills = new List<PrankActiveSkill>();
            attacker.GetAvailableSkills(availableSkills);
            if (availableSkills.Count == 0 || validTargets.Count == 0)
            {
                return;
            }

            OnInput?.Invoke(validTargets[0], availableSkills[0].Id);
        }

        public void Dispose()
        {
            OnInput = null;
        }
    }
}
