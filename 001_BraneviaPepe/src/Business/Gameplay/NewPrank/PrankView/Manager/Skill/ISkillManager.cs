/*
 * Declares skill bookkeeping keyed by a scene-object id. Skills are registered and removed per id,
 * then looked up or animated by that id together with a prank id.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Reaction;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Skill
{
    public interface ISkillManager
    {
        void RegisterCharacterSkill(string sceneObjectId, SkillInfo skillInfo);
        void RemoveCharacterSkills(string sceneObjectId);

        SkillInfo GetSkillInfo(string sceneObjectId, string prankId);
        SkillInfo GetCurrentSkillInfo();

        void PlaySkillAnimation(string sceneObjectId, string prankId);
    }

    /// <summary>
    /// Because this is a struct holding two dictionary references, a copy shares the same
    /// dictionaries, and default(SkillReactions) has both fields null.
    /// </summary>
    public struct SkillReactions
    {
        public IDictionary<ESkillReaction, string> AttackerReactions;
        public IDictionary<ESkillReaction, string> DefendersReactions;
    }
}
