/*
 * Requests the player's choice. WaitForInput receives the model, the attacker, the valid targets,
 * and the taunt and stealth targets. The answer arrives later through OnInput as a character and a
 * string.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.InputHandler
{
    public interface IInputHandler : IDisposable
    {
        event Action<PrankCharacter, string> OnInput;
        void WaitForInput(PrankModel prankModel, PrankCharacter attacker, IList<PrankCharacter> validTargets, IList<PrankCharacter> tauntTargets, IList<PrankCharacter> stealthTargets);
    }
}
