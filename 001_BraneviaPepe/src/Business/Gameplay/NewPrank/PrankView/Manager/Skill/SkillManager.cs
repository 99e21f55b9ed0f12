/*
 * Keeps the skills registered for each scene object and the skill selected last.
 * RegisterCharacterSkill appends a SkillInfo under an object id, with ids matched ignoring case.
 * GetSkillInfo finds a skill by PrankId and falls back to PrankName. PlaySkillAnimation selects
 * the found skill and plays its control clips, and GetCurrentSkillInfo returns that selection for
 * other managers to read.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Data;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Skill
{
    using PrankView.Animation;
    using StringComparer = StringComparer;

    public class SkillInfo
    {
        public string PrankId;
        public string PrankName;
        public List<AnimationClip> ControlClips;
        public Dictionary<string, PropData> UsedProps;
        public SkillReactions Reactions;
    }

    public class SkillManager : ISkillManager
    {
        private readonly IAnimationView _animationView;
        /// <summary>
        /// Overwritten by every PlaySkillAnimation call, including with null when the lookup fails,
        /// so a failed play clears the selection.
        /// </summary>
        private SkillInfo _selectedSkill;

        private readonly Dictionary<string, List<SkillInfo>> _characterSkills;

        public SkillManager(IAnimationView animationView)
        {
            _animationView = animationView;
            _characterSkills = new Dictionary<string, List<SkillInfo>>(StringComparer.OrdinalIgnoreCase);
        }

        public void RegisterCharacterSkill(string sceneObjectId, SkillInfo skillInfo)
        {
            if (!_characterSkills.TryGetValue(sceneObjectId, out List<SkillInfo> skillInfos))
            {
                skillInfos = new List<SkillInfo>();
                _characterSkills.Add(sceneObjectId, skillInfos);
            }

            // Duplicates are not checked; lookups return the first matching entry that was
            // registered.
            skillInfos.Add(skillInfo);
        }

        /// <summary>
        /// Leaves _selectedSkill as it is, even when the selected skill belonged to this object.
        /// </summary>
        public void RemoveCharacterSkills(string sceneObjectId)
        {
            if (_characterSkills.ContainsKey(sceneObjectId))
            {
                _characterSkills.Remove(sceneObjectId);
            }
        }

        public SkillInfo GetSkillInfo(string sceneObjectId, string prankId)
        {
            // A null or empty prank id returns null without logging a warning.
            if (string.IsNullOrEmpty(prankId))
            {
                return null;
            }

            SkillInfo skillInfo = null;

            if (_characterSkills.TryGetValue(sceneObjectId, out List<SkillInfo> skillInfos))
            {
                // Both comparisons are case-sensitive. Example: "Tickle" matches a PrankId of
                // "Tickle" first, and only when no PrankId matches is it tried against PrankName.
                skillInfo = skillInfos.Find(s => s.PrankId == prankId) ?? skillInfos.Find(s => s.PrankName == prankId);
            }

            if (skillInfo == null)
            {
                Debug.LogWarningFormat("Prank {0} not registered for {1}", prankId, sceneObjectId);
            }

            return skillInfo;
        }

        public SkillInfo GetCurrentSkillInfo()
        {
            return _selectedSkill;
        }

        public void PlaySkillAnimation(string sceneObjectId, string prankId)
        {
            _selectedSkill = GetSkillInfo(sceneObjectId, prankId);
            if (_selectedSkill == null)
            {
                return;
            }

            _animationView.PlaySceneMaestroAnimation(_selectedSkill.ControlClips);
        }
    }
}
