/*
 * Holds the outcomes and flow events gathered while part of a battle step is resolved against one
 * model. The three lists are taken from a pool in the constructor and returned in Dispose, after
 * which every property is null. ToString dumps all three lists for debugging and still works once
 * the context has been disposed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Branevia.Pepe.Battle.Flow.Events;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect;

namespace Branevia.Pepe.Battle.Skills
{
    public abstract class PrankContext : IDisposable
    {
        protected PrankContext(PrankModel prankModel)
        {
            PrankModel = prankModel;
            CurrentOutcomes = Common.PooledList<BaseEffectOutcome>.Get();
            NewOutcomes = Common.PooledList<BaseEffectOutcome>.Get();
            Events = Common.PooledList<BasePrankFlowEvent>.Get();
        }
        
        public PrankModel PrankModel { get; private set; }
        public List<BaseEffectOutcome> CurrentOutcomes { get; private set; }
        public List<BaseEffectOutcome> NewOutcomes { get; private set; }
        public List<BasePrankFlowEvent> Events { get; private set; }
        
        /// <summary>
        /// Each list must still be the instance the constructor took from the pool, because it is
        /// cast back to its pooled type here; the private setters keep outside code from replacing
        /// it. The context cannot be used after this call.
        /// </summary>
        public void Dispose()
        {
            ((Common.PooledList<BaseEffectOutcome>)CurrentOutcomes).Dispose();
            ((Common.PooledList<BaseEffectOutcome>)NewOutcomes).Dispose();
            ((Common.PooledList<BasePrankFlowEvent>)Events).Dispose();

            CurrentOutcomes = null;
            NewOutcomes = null;
            Events = null;
            PrankModel = null;
        }

        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("[").Append(GetType().Name).Append("]\n");
            
            sb.AppendLine("**Current Outcomes**");
            AppendInfo(sb, CurrentOutcomes, x => x == null ? "null" : x.ToString()).Append("\n");

            sb.AppendLine("**New Outcomes**");
            AppendInfo(sb, NewOutcomes, x => x == null ? "null" : x.ToString()).Append("\n");

            sb.AppendLine("**Events**");
            AppendInfo(sb, Events, x => x == null ? "null" : x.GetType().Name);

            return sb.ToString();
        }
        
        /// <summary>
        /// Writes one " - item" line per element, with no newline after the last, or a placeholder
        /// when the list is null or empty; the callers add the newline that separates sections.
        /// </summary>
        private static StringBuilder AppendInfo<T>(StringBuilder sb, List<T> list, Func<T, String> toStringFunc) where T:class
        {
            if (list == null)
            {
                sb.Append("(list is null)");
            }
            else if (list.Count == 0)
            {
                sb.Append("(list is empty)");
            }
            else
            {
                for (int i = 0; i < list.Count; i++)
                {
                    sb.Append(" - ").Append(toStringFunc(list[i]));
                    if (i < list.Count - 1)
                        sb.Append("\n");
                }
            }

            return sb;
        }
    }
}
