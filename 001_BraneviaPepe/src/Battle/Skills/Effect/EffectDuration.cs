/*
 * Value type pairing the event that counts a duration down with an interval of tick counts. It
 * also offers shortcuts for permanent, toggle and instant durations, each built with one tick.
 */
namespace Branevia.Pepe.Battle.Skills.Effect
{
    public struct EffectDuration
    {
        public EffectDuration(EDurationTickEvent tickEvent, int tickCount) : this()
        {
            TickEvent = tickEvent;
            // A single count is wrapped through Interval's one-argument constructor, so both
            // constructors end up storing an interval.
            Ticks = new Interval<int>(tickCount);
        }

        public EffectDuration(EDurationTickEvent tickEvent, Interval<int> tickCount) : this()
        {
            TickEvent = tickEvent;
            Ticks = tickCount;
        }

        public static EffectDuration Permanent => new EffectDuration(EDurationTickEvent.Permanent, 1);

        public static EffectDuration Toggle => new EffectDuration(EDurationTickEvent.Toggle, 1);

        public static EffectDuration Instant => new EffectDuration(EDurationTickEvent.Instant, 1);

        public EDurationTickEvent TickEvent { get; private set; }

        public Interval<int> Ticks { get; private set; }

        /// <summary>
        /// Builds a display label from the interval text plus a unit for the event; for example
        /// TurnEnd gives the interval followed by " Turn(s)". Events with no case here, Instant
        /// included, return "ERROR".
        /// </summary>
        public override string ToString()
        {
            switch (TickEvent)
            {
                case EDurationTickEvent.TurnEnd:
                    return Ticks + " Turn(s)";

                case EDurationTickEvent.TurnStart:
                    return Ticks + " Turn Start(s)";

                case EDurationTickEvent.Damage:
                    return Ticks + " Damage Effect(s)";

                case EDurationTickEvent.Skill:
                    return Ticks + " Skill(s)";

                case EDurationTickEvent.Permanent:
                    return "Permanent";

                case EDurationTickEvent.Toggle:
                    return "Toggle";
            }

            return "ERROR";
        }
    }
}
