/*
 * Stores reactions (Hit, Miss or Critical), set from effect outcomes or from a map of string
 * identifier to reaction. It then executes the attacker's and defenders' reactions, reports
 * whether a scene object has reacted, and can reset.
 */
using System.Collections.Generic;
using Branevia.Pepe.Battle.Skills.Effect;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Reaction
{
    public enum ESkillReaction
    {
        Hit,
        Miss,
        Critical
    }

    public interface IReactionManager
    {
        void ResetReactions();
        void SetReactions(IEnumerable<BaseEffectOutcome> outcomes);
        void SetReactions(Dictionary<string, ESkillReaction> reactions);
        void ExecuteAttackerReaction();
        void ExecuteDefendersReactions();
        bool HasReacted(string sceneObject);
    }
}
