/*
 * Callback signature carrying a selected target character and a skill id.
 */
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Flow.Events
{
    public delegate void BattleInputDelegate(PrankCharacter selectedTarget, string skillId);
}
