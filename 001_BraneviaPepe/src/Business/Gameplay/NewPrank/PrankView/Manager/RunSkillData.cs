/*
 * Carries what a skill run needs: the skill id, the attacker id, and lists of defender, ally,
 * enemy and nemesis ids.
 */
using System.Collections.Generic;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager
{
    public struct RunSkillData
    {
        public string SkillId;
        public string AttackerId;
        public IList<string> DefenderIds;
        public IList<string> AllyIds;
        public IList<string> EnemyIds;
        public IList<string> NemesisIds;
    }
}
