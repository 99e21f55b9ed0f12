/*
 * Looks up skills by id, one or many, either directly or through callbacks; the list overloads
 * fill a caller-supplied skills list.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Battle.Skills;


namespace Branevia.Pepe.Battle.DataImport
{
    public interface IPrankSkillDataProvider
    {
        ISkill GetSkill(string skillId);
        void GetSkills(List<string> skillIds, List<ISkill> skills);
        void GetSkillAsync(string skillId, Action<ISkill> callback);
        void GetSkillsAsync(List<string> skillIds, List<ISkill> skills, Action callback);
    }
}
