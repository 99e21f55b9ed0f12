using System.Collections.Generic;
using System.Text;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Trigger;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Model
{
    /// <summary>
    /// Skill data plus its triggers. Available starts true and only MarkNotAvailable turns it off.
    /// </summary>
    public class GenericSkill : ISkill
    {
        public GenericSkill(string id,
                            string name,
                            string icon,
                            string animation,
                            string dependency,
                            int warmup,
                            int cooldown,
                            ESkillType skillType,
                            IList<ITrigger> triggers, bool isInvisible)
        {
            Id = id;
            Name = name;
            Icon = icon;
            Animation = animation;
            Dependency = dependency;
            Warmup = warmup;
            Cooldown = cooldown;
            SkillType = skillType;
            Triggers = triggers;
            Available = true;
            Invisible = isInvisible;
        }

        /// <summary>
        /// Backs EmptySkill: no triggers, not available and invisible, with empty strings in place
        /// of null.
        /// </summary>
        private GenericSkill()
        {
            Id = string.Empty;
            Name = string.Empty;
            Icon = string.Empty;
            Animation = string.Empty;
            Dependency = string.Empty;
            Warmup = 0;
            Cooldown = 0;
            SkillType = ESkillType.None;
            Triggers = new List<ITrigger>();
            Available = false;
            Invisible = true;
        }

        public string Id { get; private set; }
        public string Name { get; private set; }
        public string Icon { get; private set; }
        /// <summary> Name of the animation to play. </summary>
        public string Animation { get; private set; }
        /// <summary> Name of the animation to play before the main animation. Set to empty string if no dependency exists. </summary>
        public string Dependency { get; private set; }
        /// <summary> Identifies a skill to be performed on the next turn. Essentially a combo skill. </summary>
        public string NextSkillId { get; set; }
        /// <summary> Animation time to play before skill execution (say during telegraphing). Can be 0 if no wind-up is needed. </summary>
        public int Warmup { get; private set; }
        /// <summary> Number of turns to pass before skill is available for re-use. </summary>
        public int Cooldown { get; private set; }
        /// <summary> Represents the type of skill, specifies the skill's place in the UI and controlls where it can be performed. </summary>
        public ESkillType SkillType { get; private set; }
        public IList<ITrigger> Triggers { get; private set; }
        public bool Available { get; private set; }
        public bool Invisible { get; private set; }

        /// <summary>
        /// Represents a skill that has no effect, should a player wish to skip the skill choosing part of his turn.
        /// </summary>
        public static ISkill EmptySkill
        {
            // Each read builds a new instance, so two EmptySkill values are never the same
            // reference.
            get { return new GenericSkill(); }
        }

        public void MarkNotAvailable()
        {
            Available = false;
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            // The markup is rich-text tags for display in debug views.
            builder.AppendFormat("<b><i><Skill></i></b>\n<b>Id:</b> {0}\n<b>Name:</b> {1}\n<b>Type:</b> {2}\n<b>Cooldown:</b> {3}\n<b>Animation:</b> {4}\n<b>Dependency:</b> {5}\n", Id, Name, SkillType, Cooldown, Animation, Dependency);
            for (var i = 0; i < Triggers.Count; i++)
            {
                builder.AppendLine(Triggers[i].ToString());
            }

            return builder.ToString();
        }
    }
}
