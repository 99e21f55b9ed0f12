/*
 * Pairs one ICondition with a list of IEffect objects, both fixed in the constructor. It renders
 * them as text: a bold condition label, then one line per effect.
 */
using System.Collections.Generic;
using System.Text;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Condition;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Trigger.Model {
    public class GenericTrigger : ITrigger {
        public GenericTrigger(ICondition condition, IList<IEffect> effects) {
            Condition = condition;
            Effects = effects;
        }
        
        public ICondition Condition { get; private set; }

        public IList<IEffect> Effects { get; private set; }

        /// <summary>
        /// Effects must be non-null here because its Count is read directly; a null Condition just
        /// prints as empty.
        /// </summary>
        public override string ToString() {
            StringBuilder builder = new StringBuilder();

            builder.AppendFormat("<b>Condition:</b> {0}\n", Condition);

            for(int i = 0; i < Effects.Count; i++) {
                builder.AppendLine(Effects[i].ToString());
            }

            return builder.ToString();
        }
    }
}
