/*
 * Resolves targets for an attacker and for each ETargetType, and keeps state the caller manages in
 * pairs: a saved previous target list, conditional X and Z target sets that are pushed and popped,
 * and random picks that can be reset.
 */
using System.Collections.Generic;

using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills;


namespace Branevia.Pepe.Battle.Flow.Validator
{
    public interface IPrankTargetValidator
    {
        /// <summary>
        /// Fills three caller-supplied lists: valid, taunt and stealth targets.
        /// </summary>
        void GetTargetsFor(PrankCharacter attacker, IList<PrankCharacter> validTargets, IList<PrankCharacter> tauntTargets, IList<PrankCharacter> stealthTargets);
        IEnumerable<PrankCharacter> GetTargets(ETargetType targetType, PrankCharacter self);
        void SavePreviousTargetList();
        void RestorePreviousTargetList();
        void PushConditionalTargets(IEnumerable<PrankCharacter> xTargets, IEnumerable<PrankCharacter> zTargets);
        void PopConditionalTargets();
        void ResetRandomTargets();
    }
}
