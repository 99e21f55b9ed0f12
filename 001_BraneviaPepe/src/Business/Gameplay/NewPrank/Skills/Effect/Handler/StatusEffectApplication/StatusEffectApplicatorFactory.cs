/*
 * Picks the object that applies, removes, runs at turn boundaries and describes each kind of
 * status effect. A static table built once maps each EStatusEffectType to an applicator. The
 * percent and flat stat applicators are single instances registered under several keys, so every
 * caller and every character shares them. A type absent from the table gets a new
 * NotImplementedStatusEffectApplicator on each lookup. The tag-based applicators put the tag set
 * for the status type on the target when applied and take it off when removed, and each time
 * report exactly one outcome.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome;
using Branevia.Pepe.Common.Localization;
using Frictionless;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Handler.StatusEffectApplication
{
    public class StatusEffectApplicatorFactory
    {
        /// <summary>
        /// The static constructor fills this once, and after that it is only read. Its values are
        /// shared by every caller, so any state an applicator kept would be shared across
        /// characters and battles.
        /// </summary>
        private static readonly Dictionary<EStatusEffectType, IStatusEffectApplicator> _applicatorMap;

        static StatusEffectApplicatorFactory()
        {
            // One instance each is created for the stat-changing types and reused under every key
            // below that maps to it. The status type reaches these applicators only through the
            // arguments of each call.
            var changeStatFlat = new ChangeStatFlatStatusEffectApplicator();
            var changeStatPercent = new ChangeStatPercentStatusEffectApplicator();
            _applicatorMap = new Dictionary<EStatusEffectType, IStatusEffectApplicator>
                                 {
                                     { EStatusEffectType.Stun, new StunStatusEffectApplicator() },
                                     { EStatusEffectType.Taunt, new TauntStatusEffectApplicator() },
                                     { EStatusEffectType.Hidden, new HiddenStatusEffectApplicator() },
                                     { EStatusEffectType.SureCritical, new SureCriticalStatusEffectApplicator() },
                                     { EStatusEffectType.AttackUp, changeStatPercent },
                                     { EStatusEffectType.AttackDown, changeStatPercent },
                                     { EStatusEffectType.DefenseUp, changeStatPercent },
                                     { EStatusEffectType.DefenseDown, changeStatPercent },
                                     { EStatusEffectType.SpeedUp, changeStatPercent },
                                     { EStatusEffectType.SpeedDown, changeStatPercent },
                                     { EStatusEffectType.CriticalChanceUp, changeStatFlat },
                                     { EStatusEffectType.CriticalChanceDown, changeStatFlat },
                                     { EStatusEffectType.DodgeChanceUp, changeStatFlat },
                                     { EStatusEffectType.DodgeChanceDown, changeStatFlat },
                                     { EStatusEffectType.CounterChanceUp, changeStatFlat },
                                     { EStatusEffectType.CounterChanceDown, changeStatFlat },
                                     { EStatusEffectType.DamageOverTime, new DamageOverTimeStatusEffectApplicator() }
                                 };
        }

        /// <summary>
        /// Returns the mapped shared applicator. For an unmapped type it returns a
        /// NotImplementedStatusEffectApplicator that is built on every call, not cached.
        /// </summary>
        public static IStatusEffectApplicator GetApplicator(EStatusEffectType statusEffectType)
        {
            IStatusEffectApplicator output;
            var success = _applicatorMap.TryGetValue(statusEffectType, out output);
            if (success)
                return output;
            
            return new NotImplementedStatusEffectApplicator();
        }

        /// <summary>
        /// Forwards to the applicator for the type and passes the type again, so a shared
        /// applicator can tell which of its keys is meant. The tag-based applicators ignore count.
        /// </summary>
        public static string GetDescription(EStatusEffectType statusEffect, int count)
        {
            return GetApplicator(statusEffect).GetDescription(statusEffect, count);
        }
    }

    /// <summary>
    /// Adds nothing to the base; the status type carried by the effect decides which tags are set.
    /// </summary>
    public class StunStatusEffectApplicator : TagModifierStatusEffectApplicator{ }

    public class SureCriticalStatusEffectApplicator : TagModifierStatusEffectApplicator{ }

    /// <summary>
    /// Base for statuses whose only mark on the target is a set of tags. They do nothing at turn
    /// start or turn end, and Remove takes off exactly the tags Apply put on.
    /// </summary>
    public abstract class TagModifierStatusEffectApplicator : IStatusEffectApplicator
    {
        protected TagModifierStatusEffectApplicator() { }

        public IEnumerable<IEffectOutcome> Apply(PrankModel prankModel, Skills.Effect.Model.ApplyStatusEffect effect, PrankCharacter perpetrator, PrankCharacter target)
        {
            // TagManager supplies the tag names for this status type, and all of them are added in
            // one call.
            IEnumerable<string> tagStatusEffects = TagManager.GetStatusEffectTags(effect.StatusEffectType);
            target.Tags.AddTag(tagStatusEffects);
            
            // Always returns one outcome with one stack, so applying the same status again still
            // reports a single stack.
            return new IEffectOutcome[] { new ApplyStatusOutcome(effect, perpetrator, target, effect.StatusEffectType, 1) };
        }

        public IEnumerable<IEffectOutcome> Remove(PrankModel prankModel, Skills.Effect.Model.ApplyStatusEffect effect, PrankCharacter perpetrator, PrankCharacter target)
        {
            // Looks up the same tag set Apply added, so add and remove match only as long as
            // TagManager returns the same tags for the type.
            IEnumerable<string> tagStatusEffects = TagManager.GetStatusEffectTags(effect.StatusEffectType);
            target.Tags.RemoveTag(tagStatusEffects);

            // Rebuilds the outcome Apply would have reported and wraps it in EffectEndedOutcome,
            // so listeners see which status ended and on whom.
            return new IEffectOutcome[] { new EffectEndedOutcome(new ApplyStatusOutcome(effect, perpetrator, target, effect.StatusEffectType, 1)) };
        }

        /// <summary>
        /// Empty at both turn boundaries: the tags stay in place until Remove runs.
        /// </summary>
        public IEnumerable<IEffectOutcome> ApplyOnTurnStart(PrankModel prankModel, Skills.Effect.Model.ApplyStatusEffect effect, PrankCharacter perpetrator, PrankCharacter target, PrankCharacterStats perpetratorStatsSnapshot)
        {
            return Enumerable.Empty<IEffectOutcome>();
        }

        public IEnumerable<IEffectOutcome> ApplyOnTurnEnd(PrankModel prankModel, Skills.Effect.Model.ApplyStatusEffect effect, PrankCharacter perpetrator, PrankCharacter target, PrankCharacterStats perpetratorStatsSnapshot)
        {
            return Enumerable.Empty<IEffectOutcome>();
        }

        /// <summary>
        /// Resolves LocalizationService on every call and ignores count. Subclasses can override
        /// this to use count.
        /// </summary>
        public virtual string GetDescription(EStatusEffectType statusEffectType, int count)
        {
            LocalizationService localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
            return localizationService.GetLocalizedStatusEffectDescription(statusEffectType);
        }
    }

    public class TauntStatusEffectApplicator : TagModifierStatusEffectApplicator{ }
}
