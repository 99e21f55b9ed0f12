/*
 * Describes a skill: its identity, display assets, upgrade links, warmup and cooldown, type and
 * triggers. Most properties are fixed once built; only NextSkillId and ExceptionMessage can be set
 * later. Available can only go from true to false, through MarkNotAvailable. A protected copy
 * constructor lets subclasses duplicate another skill, and a private one backs the EmptySkill
 * placeholder.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Battle.Skills.Trigger;

namespace Branevia.Pepe.Battle.Skills
{
    public class SkillImpl : ISkill
    {
        public SkillImpl(String id,
            String name,
            String icon,
            String animation,
            String prevUpgradeId,
            String nextUpgradeId,
            Int32 warmup,
            Int32 cooldown,
            ESkillType skillType,
            IList<ITrigger> triggers)
        {
            Id = id;
            Name = name;
            Icon = icon;
            Animation = animation;
            Dependency = prevUpgradeId;
            NextSkillId = nextUpgradeId;
            Warmup = warmup;
            Cooldown = cooldown;
            // Injectable is never stored as a type: such a skill becomes Invisible with
            // InjectedSkill set, and PassiveHandler checks that flag to keep its events out of the
            // flow.
            if (skillType == ESkillType.Injectable)
            {
                InjectedSkill = true;
                SkillType = ESkillType.Invisible;
            }
            else
            {
                SkillType = skillType;
            }
            Triggers = triggers;
            Available = true;
        }

        /// <summary>
        /// Copies every property, including InjectedSkill and ExceptionMessage; Triggers is
        /// assigned by reference, so the copy shares the source's trigger list.
        /// </summary>
        protected SkillImpl(ISkill other)
        {
            Id = other.Id;
            Name = other.Name;
            Icon = other.Icon;
            Animation = other.Animation;
            Dependency = other.Dependency;
            NextSkillId = other.NextSkillId;
            Warmup = other.Warmup;
            Cooldown = other.Cooldown;
            SkillType = other.SkillType;
            Triggers = other.Triggers;
            Available = other.Available;
            ExceptionMessage = other.ExceptionMessage;
            InjectedSkill = other.InjectedSkill;
        }
        
        /// <summary>
        /// Builds the EmptySkill placeholder: empty strings, no triggers, type None and Available
        /// false; NextSkillId is left null.
        /// </summary>
        private SkillImpl()
        {
            Id = String.Empty;
            Name = String.Empty;
            Icon = String.Empty;
            Animation = String.Empty;
            Dependency = String.Empty;
            Warmup = 0;
            Cooldown = 0;
            SkillType = ESkillType.None;
            Triggers = new List<ITrigger>();
            Available = false;
            ExceptionMessage = null;
        }
        public string Id { get; private set; }
        public string Name { get; private set; }
        public string Icon { get; private set; }
        public string Animation { get; private set; }
        public string Dependency { get; private set; }
        public string NextSkillId { get; set; }
        public bool Available { get; private set; }
        public string ExceptionMessage { get; set; }
        public Int32 Warmup { get; private set; }
        public Int32 Cooldown { get; private set; }
        public Boolean InjectedSkill { get; private set; }
        public ESkillType SkillType { get; private set; }
        public IList<ITrigger> Triggers { get; private set; }
        #region Static Variables

        /// <summary>
        /// Creates a new placeholder on every access, so two EmptySkill values are never the same
        /// instance.
        /// </summary>
        public static ISkill EmptySkill { get { return new SkillImpl();} }

        #endregion

        public void MarkNotAvailable()
        {
            Available = false;
        }
    }
}
