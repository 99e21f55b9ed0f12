/*
 * Holds the values bound to one character's bar and animates them. Setup must run first: it stores
 * the character id and the health gradient, finds the Animator that the pings use, and resets the
 * buffs, sets health to full and sets the timer to zero. Callers then set targets through
 * UpdateHealthValue and UpdateSpeedValue, and Update moves the fills toward those targets each
 * frame. Each buff add or remove edits the _buffs list, and every change redraws the whole stack
 * from that list. OnClick sends a copy of the list with the tooltip message.
 */
using System;
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Business.Gameplay.NewPrank.Data;
using Branevia.Pepe.Battle.Skills.Enumeration;
using Branevia.Pepe.Common.MVVM;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.NewPrank
{
    /// <summary>
    /// The bar over one character in a prank: health with its pips, the action timer, and the stack
    /// of buffs it holds. A tap shows the buffs in the stats tooltip.
    /// </summary>
    public class CharacterStatusBarViewModel : ViewModel
    {
        /// <summary>
        /// The ping methods set these trigger names on the Animator, so they must match trigger
        /// parameters on this object's Animator. SetTrigger does nothing when there is no Animator.
        /// </summary>
        private const string _actionTimerPingTrigger = "action_timer_ping";
        private const string _statusEffectPingTrigger = "status_effect_ping";

        public PropertyBinding<bool> Visible = new PropertyBinding<bool>();
        public PropertyBinding<float> HealthFill = new PropertyBinding<float>();
        public PropertyBinding<Color> HealthColor = new PropertyBinding<Color>();
        public PropertyBinding<float> SpeedFill = new PropertyBinding<float>();
        public PropertyBinding<string> TutorialMarker = new PropertyBinding<string>();
        public PropertyBinding<Sprite> PingedStatusEffectIcon = new PropertyBinding<Sprite>();

        /// <summary>
        /// Template pip. Its parent holds every pip, this template included, so the parent's child
        /// count is the number of pips made so far.
        /// </summary>
        [SerializeField] private GameObject _healthPip;
        [SerializeField] private StackItemList _buffStack;
        /// <summary>
        /// Searched by status effect type, and the first match wins. A type with no pair gets a
        /// null sprite.
        /// </summary>
        [SerializeField] private StatusEffectTypeSpriteKeyPair[] _statusEffectSprites;
        [SerializeField] private Sprite _bossBuffSprite;
        [SerializeField] private Sprite _specialBuffSprite;
        [SerializeField] private Sprite _friendshipSprite;
        [SerializeField] private Sprite _rivalrySprite;
        /// <summary>
        /// Fraction of the whole bar crossed per second while health animates. At 1, a fall from
        /// full to empty takes one second.
        /// </summary>
        [SerializeField] private float _healthTransitionSpeed = 1f;

        /// <summary>
        /// Buffs in the order they were added, and that order is also the display order. A status
        /// effect has one entry per type and polarity, and the entry holds a count.
        /// </summary>
        private readonly List<BuffData> _buffs = new List<BuffData>();
        private string _characterId;
        private Gradient _healthGradient;
        private Animator _animator;

        /// <summary>
        /// The value the health fill moves toward in Update. It always lies within 0..1.
        /// </summary>
        private float _healthTarget;
        /// <summary>
        /// Update lerps from _speedFrom to _speedTo while _speedElapsed is below _speedDuration. A
        /// duration of zero or less means no animation.
        /// </summary>
        private float _speedFrom;
        private float _speedTo;
        private float _speedDuration;
        private float _speedElapsed;

        public void Setup(string characterId, string tutorialMarkerPrefix, Gradient healthGradient)
        {
            _characterId = characterId;
            _healthGradient = healthGradient;
            // The Animator is looked up here, so pings sent before Setup do nothing.
            _animator = GetComponent<Animator>();
            TutorialMarker.Value = tutorialMarkerPrefix;
            Visible.Value = true;
            _buffs.Clear();
            RefreshBuffStack();
            // Health is set to full at once and the timer to 0 with no animation, so a reused bar
            // keeps no values from its previous character.
            UpdateHealthValue(1f, true);
            UpdateSpeedValue(0f, 0f, 0f);
        }

        public void UpdateVisibility(bool visible)
        {
            Visible.Value = visible;
        }

        /// <summary>
        /// One pip per healthPerPip of max health, rounded up; pips are added from the template
        /// and the ones not needed are switched off.
        /// </summary>
        public void SetupHealthDivisions(int maxHealth, int healthPerPip)
        {
            if (_healthPip == null)
            {
                return;
            }

            // Example: maxHealth 1000 and healthPerPip 300 give 1000/300 = 3.33, rounded up to 4
            // pips. A healthPerPip of zero or less gives 0, which switches off every pip, the
            // template included.
            var count = healthPerPip > 0 ? Mathf.CeilToInt((float) maxHealth / healthPerPip) : 0;
            var parent = _healthPip.transform.parent;
            // This loop only adds pips. Pips beyond count that already exist are kept and hidden
            // by the loop below, so later calls can reuse them.
            for (var i = parent.childCount; i < count; i++)
            {
                Instantiate(_healthPip, parent, false);
            }
            for (var i = 0; i < parent.childCount; i++)
            {
                parent.GetChild(i).gameObject.SetActive(i < count);
            }
        }

        /// <summary>
        /// value is the health fraction; without immediate the bar moves to it at
        /// _healthTransitionSpeed per second.
        /// </summary>
        public void UpdateHealthValue(float value, bool immediate)
        {
            // Values outside 0..1 are clamped. When immediate is false, only the target changes
            // and Update does the moving.
            _healthTarget = Mathf.Clamp01(value);
            if (immediate)
            {
                SetHealthFill(_healthTarget);
            }
        }

        /// <summary>
        /// The action timer fills from one fraction to the other over duration seconds.
        /// </summary>
        public void UpdateSpeedValue(float from, float to, float duration)
        {
            _speedFrom = from;
            _speedTo = to;
            _speedDuration = duration;
            _speedElapsed = 0f;
            // With a positive duration, the fill starts at from and Update animates it. Otherwise
            // it jumps straight to to.
            SpeedFill.Value = duration > 0f ? from : to;
        }

        public void PingActionTimerBar()
        {
            SetTrigger(_actionTimerPingTrigger);
        }

        public void PingStatusEffect(EStatusEffectType statusEffectType)
        {
            // The icon is set before the trigger so the animation shows this effect's sprite. An
            // effect with no sprite pair sets null.
            PingedStatusEffectIcon.Value = GetStatusEffectSprite(statusEffectType);
            SetTrigger(_statusEffectPingTrigger);
        }

        public void AddPersonalityBuff(EPersonalityBuffType personalityBuffType, ISkill relatedSkill)
        {
            _buffs.Add(new PersonalityBuffData { PersonalityBuffType = personalityBuffType, RelatedSkill = relatedSkill });
            RefreshBuffStack();
        }

        public void RemovePersonalityBuff(EPersonalityBuffType personalityBuffType, ISkill relatedSkill)
        {
            // An interface cannot overload ==, so this compares references: the skill must be the
            // same object that was added. Only the first match is removed.
            RemoveFirst(buff => buff is PersonalityBuffData personality &&
                                personality.PersonalityBuffType == personalityBuffType &&
                                personality.RelatedSkill == relatedSkill);
        }

        public void AddBossBuff(string bossBuffSkillId)
        {
            _buffs.Add(new BossBuffData { BossBuffSkillId = bossBuffSkillId });
            RefreshBuffStack();
        }

        public void RemoveBossBuff(string bossBuffSkillId)
        {
            RemoveFirst(buff => buff is BossBuffData boss && boss.BossBuffSkillId == bossBuffSkillId);
        }

        public void AddSpecialBuff(string specialBuffSkillId)
        {
            _buffs.Add(new SpecialBuffData { SpecialBuffSkillId = specialBuffSkillId });
            RefreshBuffStack();
        }

        public void RemoveSpecialBuff(string specialBuffSkillId)
        {
            RemoveFirst(buff => buff is SpecialBuffData special && special.SpecialBuffSkillId == specialBuffSkillId);
        }

        /// <summary>
        /// Stacks of one status effect and polarity count up in one entry.
        /// </summary>
        public void AddStatusEffectBuff(EStatusEffectType statusEffectType, EBuffPolarity buffPolarity)
        {
            // The same type with a different polarity is a separate entry.
            var statusEffect = FindStatusEffect(statusEffectType, buffPolarity);
            if (statusEffect == null)
            {
                _buffs.Add(new StatusEffectBuffData { StatusEffectType = statusEffectType, BuffPolarity = buffPolarity, Count = 1 });
            }
            else
            {
                statusEffect.Count++;
            }
            RefreshBuffStack();
        }

        public void RemoveStatusEffectBuff(EStatusEffectType statusEffectType, EBuffPolarity buffPolarity)
        {
            var statusEffect = FindStatusEffect(statusEffectType, buffPolarity);
            if (statusEffect == null)
            {
                return;
            }
            // Example: Count 2 becomes 1 and the entry stays; Count 1 becomes 0 and the entry is
            // dropped. Removing an effect that is not present changes nothing and skips the
            // redraw.
            if (--statusEffect.Count <= 0)
            {
                _buffs.Remove(statusEffect);
            }
            RefreshBuffStack();
        }

        /// <summary>
        /// Bound to the bar's button: shows this character's buffs in the stats tooltip.
        /// </summary>
        public void OnClick()
        {
            // The tooltip gets a new list, so later adds and removes do not reach it. Its entries
            // are the same objects, though, so a later count change on a status effect is visible
            // through them.
            MessageRouter.RaiseMessage(new ShowStatsTooltipMessage
            {
                CharacterId = _characterId,
                Target = transform,
                BuffData = new List<BuffData>(_buffs)
            });
        }

        private void Update()
        {
            // MoveTowards never overshoots. Example: fill 1, target 0.4, speed 1 and deltaTime
            // 0.02 give 0.98 this frame, and the fill reaches 0.4 after 0.6 seconds.
            if (!Mathf.Approximately(HealthFill.Value, _healthTarget))
            {
                SetHealthFill(Mathf.MoveTowards(HealthFill.Value, _healthTarget, _healthTransitionSpeed * Time.deltaTime));
            }

            // Lerp clamps its fraction to 0..1, so a last frame that passes the duration lands
            // exactly on _speedTo. Example: 0 to 1 over 2 seconds reads 0.25 at 0.5 seconds.
            if (_speedDuration > 0f && _speedElapsed < _speedDuration)
            {
                _speedElapsed += Time.deltaTime;
                SpeedFill.Value = Mathf.Lerp(_speedFrom, _speedTo, _speedElapsed / _speedDuration);
            }
        }

        private void SetHealthFill(float value)
        {
            HealthFill.Value = value;
            // The color follows every fill change, animated or immediate. With no gradient, the
            // color stays as it was.
            if (_healthGradient != null)
            {
                HealthColor.Value = _healthGradient.Evaluate(value);
            }
        }

        private StatusEffectBuffData FindStatusEffect(EStatusEffectType statusEffectType, EBuffPolarity buffPolarity)
        {
            for (var i = 0; i < _buffs.Count; i++)
            {
                if (_buffs[i] is StatusEffectBuffData statusEffect &&
                    statusEffect.StatusEffectType == statusEffectType && statusEffect.BuffPolarity == buffPolarity)
                {
                    return statusEffect;
                }
            }
            return null;
        }

        /// <summary>
        /// Shared by the personality, boss and special removals. A miss leaves both the list and
        /// the stack untouched.
        /// </summary>
        private void RemoveFirst(Predicate<BuffData> match)
        {
            var index = _buffs.FindIndex(match);
            if (index < 0)
            {
                return;
            }
            _buffs.RemoveAt(index);
            RefreshBuffStack();
        }

        private void RefreshBuffStack()
        {
            if (_buffStack == null)
            {
                return;
            }

            // The stack is rebuilt from _buffs on every change. Status effects show their count,
            // and every other buff shows 1.
            _buffStack.SetActiveCount(_buffs.Count);
            for (var i = 0; i < _buffs.Count; i++)
            {
                var statusEffect = _buffs[i] as StatusEffectBuffData;
                _buffStack[i].Setup(GetBuffSprite(_buffs[i]), statusEffect != null ? statusEffect.Count : 1);
            }
        }

        private Sprite GetBuffSprite(BuffData buff)
        {
            switch (buff)
            {
                case BossBuffData _:
                    return _bossBuffSprite;
                case SpecialBuffData _:
                    return _specialBuffSprite;
                case PersonalityBuffData personality:
                    // Any personality type other than Friendship gets the rivalry sprite.
                    return personality.PersonalityBuffType == EPersonalityBuffType.Friendship ? _friendshipSprite : _rivalrySprite;
                case StatusEffectBuffData statusEffect:
                    return GetStatusEffectSprite(statusEffect.StatusEffectType);
                // Buff kinds not listed above get no sprite.
                default:
                    return null;
            }
        }

        private Sprite GetStatusEffectSprite(EStatusEffectType statusEffectType)
        {
            if (_statusEffectSprites == null)
            {
                return null;
            }
            for (var i = 0; i < _statusEffectSprites.Length; i++)
            {
                if (_statusEffectSprites[i].StatusEffectType == statusEffectType)
                {
                    return _statusEffectSprites[i].Sprite;
                }
            }
            return null;
        }

        private void SetTrigger(string trigger)
        {
            if (_animator != null)
            {
                _animator.SetTrigger(trigger);
            }
        }
    }
}
