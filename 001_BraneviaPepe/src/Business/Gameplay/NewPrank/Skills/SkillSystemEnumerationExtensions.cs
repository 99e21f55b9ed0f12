/*
 * Turns character stats into display names with the localization service, which is resolved once
 * from the service factory in the static constructor. That service must therefore be registered
 * before this class is first used. Each known stat maps to one localization key. Any other value
 * returns an unlocalized text that includes the enum value, so an unhandled stat stays visible
 * instead of failing.
 */
using Branevia.Pepe.Common.Localization;
using Frictionless;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills
{
    public static class SkillSystemEnumerationExtensions
    {
        private static readonly LocalizationService _localization;

        static SkillSystemEnumerationExtensions()
        {
            _localization = ServiceFactory.Instance.Resolve<LocalizationService>();
        }

        public static string GetStatName(this ECharacterStat stat)
        {
            switch (stat)
            {
                case ECharacterStat.Attack: 
                    return _localization.Localize("info_effect_change_attack");
                case ECharacterStat.Defense:
                    return _localization.Localize("info_effect_change_defense_power");
                case ECharacterStat.MaxHealth:
                    return _localization.Localize("info_effect_change_max_health");
                case ECharacterStat.CurrentHealth:
                    return _localization.Localize("info_effect_change_current_health");
                case ECharacterStat.Critical:
                    return _localization.Localize("info_effect_change_critical");
                case ECharacterStat.ActionTimer:
                    return _localization.Localize("info_effect_change_action_timer");
                case ECharacterStat.ActionTimerSpeed:
                    return _localization.Localize("info_effect_change_speed");
                case ECharacterStat.DodgeChance:
                    return _localization.Localize("info_effect_change_dodge");
                case ECharacterStat.Lifesteal:
                    return _localization.Localize("info_effect_change_lifesteal");
                default:
                    return "UNKNOWN STAT: " + stat;
            }
        }
    }
}
