/*
 * Turns localization keys into display text. It builds keys from game enums and names and passes
 * them to an ILocale backend chosen in InitializeLocalizationService. When the backend signals
 * OnReady, the service raises a LocalizationReadyMessage and then loads the current language's
 * font mapping bundle; once that bundle loads, it announces the change through FontChanged. Most
 * key builders share one StringBuilder, so calls must not overlap. Every result passes through
 * Localize, and skill descriptions also get their [percent-name] placeholders filled from
 * character attributes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Branevia.Pepe.Battle.DataImport;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Enumeration;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.NewPrank.DataImport;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.Payload;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Core.PepePlatform.Services.Alliance.Enumeration;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using UnityEngine;
using EGlobalPrankVariable = Branevia.Pepe.Battle.DataImport.EGlobalPrankVariable;
using IGlobalPrankDataProvider = Branevia.Pepe.Battle.DataImport.IGlobalPrankDataProvider;

namespace Branevia.Pepe.Common.Localization
{
    public class LocalizationService : BaseLocalizationService
    {
        /// <summary>
        /// Read only in InitializeLocalizationService, so changing it affects nothing until that
        /// method runs again; when true, lookups return their keys unchanged.
        /// </summary>
        public static bool ShowLocalizationKeysOnly = false;

        #region Fields

        /// <summary>
        /// Shared scratch buffer: each builder resets Length to 0 first, so a result must become a
        /// string before the next builder call reuses it.
        /// </summary>
        private StringBuilder _stringBuilder;
        private ILocale _serviceImpl;
        /// <summary>
        /// Maps lowercased property names of LocalizationCharacterAttributes to their PropertyInfo,
        /// so placeholder names in descriptions can be resolved by reflection with an ordinal,
        /// case-sensitive lookup.
        /// </summary>
        private Dictionary<string, PropertyInfo> _attributeProps;
        private Regex _attributeRegex;

        /// <summary>
        /// Matches placeholders like [50-name]: one or more digits, a hyphen, then word characters,
        /// all inside square brackets.
        /// </summary>
        private const string _attributePattern = "\\[\\d+-\\w+\\]";


        #endregion Fields

        #region Properties

        /// <summary>
        /// Raised from RemapFonts only after CurrentFontMapping has been replaced.
        /// </summary>
        public event FontMappingChangedEventHandler FontChanged;

        /// <summary>
        /// Null until the first font bundle loads; it is not cleared when a later language has no
        /// bundle path.
        /// </summary>
        public ExoticFontMapping CurrentFontMapping { get; private set; }

        public bool Ready
        {
            get { return _serviceImpl.Initialized; }
        }

        public SystemLanguage CurrentLanguage
        {
            get { return _serviceImpl.CurrentLanguage.Language; }
        }

        #endregion Properties

        #region Constructor

        public LocalizationService()
        {
            InitializeLocalizationService();
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Public and re-runnable: it replaces the backend, the builder, the property map and the
        /// regex, then subscribes SendReadyMessage to the new backend's OnReady.
        /// </summary>
        public void InitializeLocalizationService()
        {
            _stringBuilder = new StringBuilder(50);

            if (ShowLocalizationKeysOnly)
            {
                _serviceImpl = new LocEmptyImpl();
            }
            else
            {
                _serviceImpl = new LocInternalImpl();
            }
            _serviceImpl.OnReady += SendReadyMessage;

            _attributeProps = new Dictionary<string, PropertyInfo>();
            Type attributesType = typeof(LocalizationCharacterAttributes);
            foreach (var prop in attributesType.GetProperties())
            {
                // Names are lowercased with the current culture; two properties differing only in
                // case would make Add throw ArgumentException for a duplicate key.
                _attributeProps.Add(prop.Name.ToLower(), prop);
            }
            _attributeRegex = new Regex(_attributePattern);
        }

        /// <summary>
        /// The ready message goes out before the font load starts, so listeners may still see the
        /// previous CurrentFontMapping until RemapFonts runs.
        /// </summary>
        private void SendReadyMessage()
        {
            Messaging.MessageRouter.RaiseMessage(new LocalizationReadyMessage());
            // Unloading before the new request keeps at most one font mapping handle alive across
            // repeated ready signals.
            if (_fontMappingAssetHandle != null)
            {
                _fontMappingAssetHandle.Unload();
                _fontMappingAssetHandle = null;
            }

            var bundlePath = _serviceImpl.CurrentLanguage.FontMappingBundlePath;
            // A null or empty path means this language needs no font mapping, and the handle stays
            // null.
            if (!string.IsNullOrEmpty(bundlePath))
            {
                // RemapFonts is the load callback, and the returned handle is kept so the next
                // ready signal can unload it.
                _fontMappingAssetHandle =
                    AssetBundleLoadFacade.AssetLoader.LoadAsset(bundlePath, RemapFonts, string.Empty);
            }
        }

        /// <summary>
        /// Handle of the currently loaded font mapping bundle, owned by SendReadyMessage.
        /// </summary>
        IAssetHandle _fontMappingAssetHandle;

        private void RemapFonts(IAssetHandle assetHandle)
        {
            // Direct cast: an asset of any other type throws InvalidCastException here.
            CurrentFontMapping = (ExoticFontMapping) assetHandle.Asset;
            if (FontChanged != null) FontChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// A null key yields an empty string without reaching the backend; any other key, including
        /// an empty one, is passed through.
        /// </summary>
        public string GetLocalizedString(string key)
        {
            if (key == null)
            {
                return string.Empty;
            }
            return _serviceImpl.GetLocalizedString(key);
        }

        /// <summary>
        /// Unlike GetLocalizedString, this passes a null key straight to the backend.
        /// </summary>
        public bool HasLocalizedText(string key)
        {
            return _serviceImpl.HasLocalizedString(key);
        }

        public void Reload(string content)
        {
            _serviceImpl.Reload(content);
        }

        #region Tools

        /// <summary>
        /// Entry point used by every helper below. If the text holds the two-character sequences
        /// backslash-r or backslash-n, it is run through Regex.Unescape, turning them into real
        /// control characters. Unescape also interprets any other escapes in that text, and it
        /// throws ArgumentException on one it does not recognise.
        /// </summary>
        public override string Localize(string key)
        {
            var localization = GetLocalizedString(key);

            var isUnityC = localization.Contains("\\r") || localization.Contains("\\n");

            return (isUnityC) ? Regex.Unescape(localization) : localization;
        }

        /// <summary>
        /// The key is skill_name_ plus the raw skill id, so skill x1 looks up skill_name_x1.
        /// </summary>
        public string GetSkillName(string skill)
        {
            _stringBuilder.Length = 0;
            _stringBuilder.Append("skill_name_").Append(skill);
            return Localize(_stringBuilder.ToString());
        }

        public string GetSkillDescription(string skill, CharacterAttributeData characterAttributeData)
        {
            // Both overloads wrap their stats in LocalizationCharacterAttributes so they share one
            // placeholder-filling path.
            return GetSkillDescription(skill, new LocalizationCharacterAttributes(characterAttributeData));
        }

        public string GetSkillDescription(string skill, PrankCharacterStats prankCharacterStats)
        {
            return GetSkillDescription(skill, new LocalizationCharacterAttributes(prankCharacterStats));
        }


        /// <summary>
        /// Looks up skill_desc_ plus the skill id, then replaces each placeholder with a value
        /// computed from the attributes.
        /// </summary>
        public string GetSkillDescription(string skill, LocalizationCharacterAttributes localizationCharacterAttributes)
        {
            _stringBuilder.Length = 0;
            _stringBuilder.Append("skill_desc_").Append(skill);
            var rawDescription = Localize(_stringBuilder.ToString());

            return InjectAttributeValues(rawDescription, localizationCharacterAttributes);
        }

        /// <summary>
        /// NextMatch keeps walking the original text, so reassigning rawDescription does not
        /// disturb the iteration. Replace swaps every copy of a placeholder at once, so a repeated
        /// placeholder is resolved on its first match and the later matches replace nothing.
        /// Placeholders whose number fails to parse or whose name is not in _attributeProps stay as
        /// written.
        /// </summary>
        private string InjectAttributeValues(string rawDescription,
            LocalizationCharacterAttributes charAttributes)
        {
            for (var attributeMatch = _attributeRegex.Match(rawDescription);
                attributeMatch.Success;
                attributeMatch = attributeMatch.NextMatch())
            {
                // Strips the brackets and splits on the hyphen, so [50-name] gives the parts 50
                // and name.
                var attributeData = attributeMatch.Value.Replace("[", string.Empty).Replace("]", string.Empty).Split('-');
                if (attributeData.Length < 2)
                {
                    Debug.LogErrorFormat("Attribute description {0} is not in valid format.", rawDescription);
                    break;
                }

                int percent;
                PropertyInfo property;

                // The name lookup is case-sensitive against the lowercased keys, so a placeholder
                // name with capitals is left unresolved.
                if (int.TryParse(attributeData[0], out percent) && _attributeProps.TryGetValue(attributeData[1], out property))
                {
                    // The unboxing cast needs the property to be an int; any other property type
                    // throws InvalidCastException.
                    var propValue = (int) property.GetValue(charAttributes, null);
                    // Integer math multiplies first and then truncates: a value of 33 with percent
                    // 50 gives 1650 / 100 = 16.
                    var calculatedValue = (propValue * percent / 100).ToString();
                    rawDescription = rawDescription.Replace(attributeMatch.Value, calculatedValue);
                }
            }

            return rawDescription;
        }


        /// <summary>
        /// The key is skill_upgrade_desc_ plus the raw skill id.
        /// </summary>
        public string GetSkillUpgradeDescription(string skill)
        {
            _stringBuilder.Length = 0;
            _stringBuilder.Append("skill_upgrade_desc_").Append(skill);
            return Localize(_stringBuilder.ToString());
        }

        /// <summary>
        /// Each listed stat has a fixed key; any other stat returns the unlocalized text UNKNOWN
        /// STAT: plus the enum name instead of throwing.
        /// </summary>
        public string GetStatName(ECharacterStat stat)
        {
            switch (stat)
            {
                case ECharacterStat.Attack:
                    return Localize("info_effect_change_attack");
                case ECharacterStat.Defense:
                    return Localize("info_effect_change_defense_power");
                case ECharacterStat.MaxHealth:
                    return Localize("info_effect_change_max_health");
                case ECharacterStat.CurrentHealth:
                    return Localize("info_effect_change_current_health");
                case ECharacterStat.CriticalChance:
                    return Localize("info_effect_change_critical");
                case ECharacterStat.ActionTimer:
                    return Localize("info_effect_change_action_timer");
                case ECharacterStat.Speed:
                    return Localize("info_effect_change_speed");
                case ECharacterStat.DodgeChance:
                    return Localize("info_effect_change_dodge");
                case ECharacterStat.Lifesteal:
                    return Localize("info_effect_change_lifesteal");
                case ECharacterStat.CounterChance:
                    return Localize("info_effect_change_counter_chance");
                default:
                    return "UNKNOWN STAT: " + stat;
            }
        }

        /// <summary>
        /// The key is info_status_effect_ plus the key from GetLocaleKey, so CriticalChanceUp looks
        /// up info_status_effect_critical_chance_up.
        /// </summary>
        public string GetLocalizedStatusEffectName(EStatusEffectType statusEffectType)
        {
            _stringBuilder.Length = 0;
            _stringBuilder.Append("info_status_effect_").Append(GetLocaleKey(statusEffectType));
            return Localize(_stringBuilder.ToString());
        }

        /// <summary>
        /// For the twelve stat up/down effects, the localized text is a format string whose {0}
        /// receives buffCount × 100 × the configured change amount, truncated to int; buffCount 2
        /// with an amount of 0.15 gives 30. Stray braces in that text make AppendFormat throw
        /// FormatException. All other effects return the text unformatted.
        /// </summary>
        public string GetLocalizedStatusEffectDescription(EStatusEffectType statusEffectType, int buffCount)
        {
            _stringBuilder.Length = 0;
            _stringBuilder.Append("info_status_effect_desc_").Append(GetLocaleKey(statusEffectType));
            var localizedText = Localize(_stringBuilder.ToString());
            switch (statusEffectType)
            {
                case EStatusEffectType.AttackUp:
                case EStatusEffectType.DefenseUp:
                case EStatusEffectType.SpeedUp:
                case EStatusEffectType.CounterChanceUp:
                case EStatusEffectType.CriticalChanceUp:
                case EStatusEffectType.DodgeChanceUp:
                case EStatusEffectType.AttackDown:
                case EStatusEffectType.DefenseDown:
                case EStatusEffectType.SpeedDown:
                case EStatusEffectType.CounterChanceDown:
                case EStatusEffectType.CriticalChanceDown:
                case EStatusEffectType.DodgeChanceDown:
                    // The global data provider is fetched on every call that needs a multiplier.
                    var globalDataProvider = PrankDataProviderFactory.GetFactory().GetGlobalDataProvider();
                    var multiplier = (int) (buffCount * 100f * GetStatChangeAmount(globalDataProvider, statusEffectType));
                    // Safe to clear here because localizedText was already copied out of the
                    // builder by ToString.
                    _stringBuilder.Length = 0;
                    _stringBuilder.AppendFormat(localizedText, multiplier);
                    var descriptionWithMultiplier = string.Copy(_stringBuilder.ToString());
                    return descriptionWithMultiplier;
                default:
                    return localizedText;
            }
        }

        /// <summary>
        /// Reads the bonus or penalty fraction for one effect from global prank data. Its cases are
        /// exactly the twelve that GetLocalizedStatusEffectDescription formats; any other type
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private static float GetStatChangeAmount(IGlobalPrankDataProvider globalDataProvider,
            EStatusEffectType statusEffectType)
        {
            switch (statusEffectType)
            {
                case EStatusEffectType.AttackUp:
                    return globalDataProvider[EGlobalPrankVariable.StatusEffectAttackUpBonus];
                case EStatusEffectType.AttackDown:
                    return globalDataProvider[EGlobalPrankVariable.StatusEffectAttackDownPenalty];
                case EStatusEffectType.DefenseUp:
                    return globalDataProvider[EGlobalPrankVariable.StatusEffectDefenseUpBonus];
                case EStatusEffectType.DefenseDown:
                    return globalDataProvider[EGlobalPrankVariable.StatusEffectDefenseDownPenalty];
                case EStatusEffectType.SpeedUp:
                    return globalDataProvider[EGlobalPrankVariable.StatusEffectSpeedUpBonus];
                case EStatusEffectType.SpeedDown:
                    return globalDataProvider[EGlobalPrankVariable.StatusEffectSpeedDownPenalty];
                case EStatusEffectType.CriticalChanceUp:
                    return globalDataProvider[EGlobalPrankVariable.StatusEffectCriticalChanceUpBonus];
                case EStatusEffectType.CriticalChanceDown:
                    return globalDataProvider[EGlobalPrankVariable.StatusEffectCriticalChanceDownPenalty];
                case EStatusEffectType.DodgeChanceUp:
                    return globalDataProvider[EGlobalPrankVariable.StatusEffectDodgeChanceUpBonus];
                case EStatusEffectType.DodgeChanceDown:
                    return globalDataProvider[EGlobalPrankVariable.StatusEffectDodgeChanceDownPenalty];
                case EStatusEffectType.CounterChanceUp:
                    return globalDataProvider[EGlobalPrankVariable.StatusEffectCounterChanceUpBonus];
                case EStatusEffectType.CounterChanceDown:
                    return globalDataProvider[EGlobalPrankVariable.StatusEffectCounterChanceDownPenalty];
                default:
                    throw new ArgumentOutOfRangeException("statusEffectType", statusEffectType,
                        "[LocalizationService::GetStatChangeAmount] Invalid status effect type");
            }
        }

        /// <summary>
        /// Uses the prefix info_grant_resist_prank_effect_; the overload below uses the
        /// status-effect prefix, so equal suffixes from the two enums resolve to different entries.
        /// </summary>
        public string GetGrantResistTypeName(EPrankEffectResist prankEffectResist)
        {
            _stringBuilder.Length = 0;
            _stringBuilder.Append("info_grant_resist_prank_effect_").Append(GetLocaleKey(prankEffectResist));
            return Localize(_stringBuilder.ToString());
        }

        public string GetGrantResistTypeName(EStatusEffectType statusEffectType)
        {
            _stringBuilder.Length = 0;
            _stringBuilder.Append("info_grant_resist_status_effect_").Append(GetLocaleKey(statusEffectType));
            return Localize(_stringBuilder.ToString());
        }

        /// <summary>
        /// Uses the info_resist_status_effect_ prefix, while the overload below uses
        /// info_resist_prank_effect_.
        /// </summary>
        public string GetResistEffectDescription(EStatusEffectType statusEffectType)
        {
            _stringBuilder.Length = 0;
            _stringBuilder.Append("info_resist_status_effect_").Append(GetLocaleKey(statusEffectType));
            return Localize(_stringBuilder.ToString());
        }

        public string GetResistEffectDescription(EPrankEffectResist prankEffectResist)
        {
            _stringBuilder.Length = 0;
            _stringBuilder.Append("info_resist_prank_effect_").Append(GetLocaleKey(prankEffectResist));
            return Localize(_stringBuilder.ToString());
        }

        /// <summary>
        /// EOutcomeModifier.None and Hit both resolve to info_effect_none.
        /// </summary>
        public string GetLocalizedOutcomeModifier(EOutcomeModifier outcomeModifier)
        {
            _stringBuilder.Length = 0;
            _stringBuilder.Append("info_effect_").Append(GetLocaleKey(outcomeModifier));
            return Localize(_stringBuilder.ToString());
        }

        /// <summary>
        /// A null region logs an error and returns ???. Otherwise the localized
        /// ui_text_gacha_screen_level text is a format string whose {0} gets the required player
        /// level, so Level {0} with 12 gives Level 12.
        /// </summary>
        public string GetRegionFormattedLevel(GIRegion region)
        {
            if (region == null)
            {
                Debug.LogError("[LocalizationService::GetRegionFormattedLevel] region is null");
                return "???";
            }

            _stringBuilder.Length = 0;
            _stringBuilder.Append("ui_text_gacha_screen_level");
            var reqLevel = Localize(_stringBuilder.ToString());
            _stringBuilder.Length = 0;
            _stringBuilder.AppendFormat(reqLevel, region.RequiredPlayerLevel);
            var descriptionWithMultiplier = string.Copy(_stringBuilder.ToString());
            return descriptionWithMultiplier;
        }

        /// <summary>
        /// premium in any letter case redirects to collection_sidebutton_wb_studio. Other names are
        /// appended to gacha_sidebutton_gacha_ with their case kept; a null name appends nothing.
        /// </summary>
        public string GetRegionNameFormatted(string regionName)
        {
            if (string.Equals(regionName, "premium", StringComparison.OrdinalIgnoreCase))
            {
                return Localize("collection_sidebutton_wb_studio");
            }
            _stringBuilder.Length = 0;
            _stringBuilder.Append("gacha_sidebutton_gacha_").Append(regionName);
            return Localize(_stringBuilder.ToString());
        }

        /// <summary>
        /// A null or empty name returns an empty string; otherwise it looks up the name plus _name,
        /// with case unchanged.
        /// </summary>
        public string GetLocalizedRegionName(string regionName)
        {
            if (string.IsNullOrEmpty(regionName))
            {
                return String.Empty;
            }

            _stringBuilder.Length = 0;
            _stringBuilder.Append(regionName).Append("_name");

            return Localize(_stringBuilder.ToString());
        }

        /// <summary>
        /// The key is bank_ plus the name plus _name; the name is lowercased with the current
        /// culture unless lowerRegionName is false, so North gives bank_north_name.
        /// </summary>
        public string GetLocalizedBankRegionName(string regionName, bool lowerRegionName = true)
        {
            if (string.IsNullOrEmpty(regionName))
            {
                return String.Empty;
            }

            if (lowerRegionName)
            {
                regionName = regionName.ToLower();
            }

            _stringBuilder.Length = 0;
            _stringBuilder.Append("bank_").Append(regionName).Append("_name");
            return Localize(_stringBuilder.ToString());
        }

        /// <summary>
        /// The key is region_short_name_ plus the name, with the same optional lowercasing as the
        /// bank variant.
        /// </summary>
        public string GetLocalizedShortRegionName(string regionName, bool lowerRegionName = true)
        {
            if (string.IsNullOrEmpty(regionName))
            {
                return String.Empty;
            }

            if (lowerRegionName)
            {
                regionName = regionName.ToLower();
            }

            _stringBuilder.Length = 0;
            _stringBuilder.Append("region_short_name_").Append(regionName);
            return Localize(_stringBuilder.ToString());
        }

        /// <summary>
        /// The key is gacha_ plus the name plus _name, with case unchanged and an empty result for
        /// a null or empty name.
        /// </summary>
        public string GetLocalizedGachaInfoTitle(string regionName)
        {
            if (string.IsNullOrEmpty(regionName))
            {
                return String.Empty;
            }

            _stringBuilder.Length = 0;
            _stringBuilder.Append("gacha_").Append(regionName).Append("_name");
            return Localize(_stringBuilder.ToString());
        }

        /// <summary>
        /// There is no null check: a null name appends nothing, so the lookup uses the bare key
        /// _name.
        /// </summary>
        public string GetLocalizedCharacterName(string giCharacterName)
        {
            _stringBuilder.Length = 0;
            _stringBuilder.Append(giCharacterName).Append("_name");
            return Localize(_stringBuilder.ToString());
        }

        #endregion Tools

        #region Locale key converters

        /// <summary>
        /// Listed effects have explicit snake-case keys; any other value falls back to
        /// CamelCaseToUnderScoreLocaleKey on its lowercased enum name.
        /// </summary>
        private static string GetLocaleKey(EStatusEffectType statusEffectType)
        {
            switch (statusEffectType)
            {
                case EStatusEffectType.None:
                    return "none";
                case EStatusEffectType.Stun:
                    return "stun";
                case EStatusEffectType.Taunt:
                    return "taunt";
                case EStatusEffectType.Hidden:
                    return "hidden";
                case EStatusEffectType.HealOverTime:
                    return "heal_over_time";
                case EStatusEffectType.AttackUp:
                    return "attack_up";
                case EStatusEffectType.AttackDown:
                    return "attack_down";
                case EStatusEffectType.DefenseUp:
                    return "defense_up";
                case EStatusEffectType.DefenseDown:
                    return "defense_down";
                case EStatusEffectType.SpeedUp:
                    return "speed_up";
                case EStatusEffectType.SpeedDown:
                    return "speed_down";
                case EStatusEffectType.CriticalChanceUp:
                    return "critical_chance_up";
                case EStatusEffectType.CriticalChanceDown:
                    return "critical_chance_down";
                case EStatusEffectType.DodgeChanceUp:
                    return "dodge_chance_up";
                case EStatusEffectType.DodgeChanceDown:
                    return "dodge_chance_down";
                case EStatusEffectType.DamageOverTime:
                    return "damage_over_time";
                case EStatusEffectType.CounterChanceUp:
                    return "counter_chance_up";
                case EStatusEffectType.CounterChanceDown:
                    return "counter_chance_down";
                case EStatusEffectType.SureCounter:
                    return "sure_counter";
                case EStatusEffectType.SureCritical:
                    return "sure_critical";
                case EStatusEffectType.SureDodge:
                    return "sure_dodge";
                case EStatusEffectType.DenyCounter:
                    return "deny_counter";
                case EStatusEffectType.DenyCritical:
                    return "deny_critical";
                case EStatusEffectType.DenyDodge:
                    return "deny_dodge";
                case EStatusEffectType.Silence:
                    return "silence";
                default:
                    return CamelCaseToUnderScoreLocaleKey(statusEffectType.ToString().ToLowerInvariant());
            }
        }

        /// <summary>
        /// None and Hit share the key none, so both resolve to the same text.
        /// </summary>
        private static string GetLocaleKey(EOutcomeModifier outcomeModifier)
        {
            switch (outcomeModifier)
            {
                case EOutcomeModifier.None:
                case EOutcomeModifier.Hit:
                    return "none";
                case EOutcomeModifier.CriticalHit:
                    return "critical_hit";
                case EOutcomeModifier.Miss:
                    return "miss";
                case EOutcomeModifier.Dodge:
                    return "dodge";
                default:
                    return CamelCaseToUnderScoreLocaleKey(outcomeModifier.ToString().ToLowerInvariant());
            }
        }

        /// <summary>
        /// Listed resist types have explicit snake-case keys; others use the same lowercased-name
        /// fallback as the other converters.
        /// </summary>
        private static string GetLocaleKey(EPrankEffectResist prankEffectResist)
        {
            switch (prankEffectResist)
            {
                case EPrankEffectResist.None:
                    return "none";
                case EPrankEffectResist.IgnoreDefense:
                    return "ignore_defense";
                case EPrankEffectResist.ActionTimerUp:
                    return "action_timer_up";
                case EPrankEffectResist.ActionTimerDown:
                    return "action_timer_down";
                case EPrankEffectResist.StealStatusEffect:
                    return "steal_status_effect";
                case EPrankEffectResist.CriticalHit:
                    return "critical_hit";
                case EPrankEffectResist.RemovePositiveStatusEffect:
                    return "remove_positive_status_effect";
                case EPrankEffectResist.RemoveNegativeStatusEffect:
                    return "remove_negative_status_effect";
                case EPrankEffectResist.Lifesteal:
                    return "lifesteal";
                default:
                    return CamelCaseToUnderScoreLocaleKey(prankEffectResist.ToString().ToLowerInvariant());
            }
        }

        /// <summary>
        /// Inserts an underscore between each lowercase letter and the uppercase letter after it,
        /// so attackUp becomes attack_Up; letter case is otherwise left alone.
        /// </summary>
        private static string CamelCaseToUnderScoreLocaleKey(string camelCaseString)
        {
            return Regex.Replace(camelCaseString, @"(\p{Ll})(\p{Lu})", "$1_$2");
        }

        #endregion Locale key converters

        /// <summary>
        /// Appends a digit for each role: Member 1, Officer 2, Leader 3, Requester 4. Any other
        /// role looks up the bare alliance_members_ranking key.
        /// </summary>
        public string GetLocalizedAllianceRole(ERoleInAlliance role)
        {
            string localeKey = "alliance_members_ranking";

            switch (role)
            {
                case ERoleInAlliance.Member:
                    localeKey += "1";
                    break;
                case ERoleInAlliance.Officer:
                    localeKey += "2";
                    break;
                case ERoleInAlliance.Leader:
                    localeKey += "3";
                    break;
                case ERoleInAlliance.Requester:
                    localeKey += "4";
                    break;
                default: break;
            }

            return Localize(localeKey);
        }

        /// <summary>
        /// Open maps to 1, InviteOnly to 2 and UnknownPolicy to _unknown; any other policy looks up
        /// the bare alliance_policy_type key.
        /// </summary>
        public string GetLocalizedAlliancePolicySearchResult(EAlliancePolicy policy)
        {
            string localeKey = "alliance_policy_type";

            switch (policy)
            {
                case EAlliancePolicy.Open:
                    localeKey += "1";
                    break;
                case EAlliancePolicy.InviteOnly:
                    localeKey += "2";
                    break;
                case EAlliancePolicy.UnknownPolicy:
                    localeKey += "_unknown";
                    break;
                default: break;
            }

            return Localize(localeKey);
        }

        /// <summary>
        /// Only Active skills read isBasicAttack, which chooses between the basic and the special
        /// attack text. Types outside the five listed return - without any lookup.
        /// </summary>
        public string GetSkillTypeDescription(ESkillType type, bool isBasicAttack = false)
        {
            switch (type)
            {
                case ESkillType.Rivalry:
                    return Localize("char_skill_rivalry");
                case ESkillType.Friendship:
                    return Localize("char_skill_friendship");
                case ESkillType.Passive:
                    return Localize("char_skill_passive");
                case ESkillType.Nemesis:
                    return Localize("char_skill_nemesis");
                case ESkillType.Active:
                    return isBasicAttack ? Localize("char_description_skill_basic_attack") : Localize("char_description_skill_special_attack");
                default:
                    return "-";
            }
        }

        /// <summary>
        /// Fixed keys with no formatting, passed through Localize like every other lookup.
        /// </summary>
        public string GetCounterLabel()
        {
            return Localize("info_effect_counter");
        }

        public string GetCooldownReducedLabel()
        {
            return Localize("info_effect_reduced_cooldown");
        }
        #endregion Methods
    }
}
