using System.Collections.Generic;
using System.Text;
using Branevia.Pepe.Battle.Skills.Condition;
using Branevia.Pepe.Battle.Skills.Effect;

namespace Branevia.Pepe.Battle.Skills.Trigger.Model
{
    /// <summary>
    /// A trigger is one condition paired with the effects it fires. Effect slots may be null when
    /// the data named an effect that could not be built.
    /// </summary>
    public class TriggerImpl : ITrigger
    {
        public TriggerImpl(ICondition condition, IList<BaseEffect> effects)
        {
            Condition = condition;
            Effects = effects;
        }

        public ICondition Condition { get; private set; }

        public IList<BaseEffect> Effects { get; private set; }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("Condition: {0}\n", Condition);
            for (int i = 0; i < Effects.Count; i++)
            {
                builder.AppendLine(Effects[i] == null ? "null" : Effects[i].ToString());
            }

            return builder.ToString();
        }
    }
}
