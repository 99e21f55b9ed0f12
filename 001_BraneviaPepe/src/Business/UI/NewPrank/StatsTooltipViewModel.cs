/*
 * Shows a tooltip listing a character's buffs and debuffs beside a target on screen. While the
 * view is shown it listens for ShowStatsTooltipMessage. For each message it returns every pooled
 * text line to the pool, then fetches one line per buff entry, fills it with a localized, coloured
 * label and a description, and places it under the positive or negative list. It then moves itself
 * beside the target, on the side facing the screen centre, and sets the matching animator flag.
 * ClearStatsToolTipMessage or OnHide clear both flags. Awake must run first, because it builds the
 * pool, the format strings and the half-width that everything else uses.
 */
using System;
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.NewPrank.Data;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Frictionless;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Branevia.Pepe.Battle.Skills;
using Branevia.Util;

namespace Branevia.Pepe.Business.UI.NewPrank {
    [RequireComponent(typeof(Animator), typeof(RectTransform))]
    public class StatsTooltipViewModel : ViewModel {
        public Transform BuffTextPrefab;
        [FormerlySerializedAs("PositiveBuffTextParenTransform")]
        public Transform PositiveBuffTextParentTransform;
        [FormerlySerializedAs("NegativeBuffTextParenTransform")]
        public Transform NegativeBuffTextParentTransform;
        public Transform SeparatorTransform;
        public Transform ArrowTransform;
        /// <summary>
        /// World-space gap added on top of half the tooltip width when the tooltip is placed beside
        /// its target.
        /// </summary>
        public float HorizontalOffsetAdjust = 0.30f;
        public string AnimationKeyLeft = "display_left";
        public string AnimationKeyRight = "display_right";
        public Color PositiveBuffTextColor = Color.green;
        public Color NegativeBuffTextColor = Color.red;

        /// <summary>
        /// Animator hashes of the two keys. GetSide returns one of them, and ShowTooltip compares
        /// the result against the left one.
        /// </summary>
        private int _animationKeyHashLeft;
        private int _animationKeyHashRight;
        /// <summary>
        /// Half of the tooltip's world-space width, measured once in Awake and reused on every
        /// show.
        /// </summary>
        private float _halfTooltipWidth;
        /// <summary>
        /// Each format takes two placeholders: {0} is the coloured label and {1} is the plain
        /// description.
        /// </summary>
        private string _buffFormatString;
        private string _debuffFormatString;
        private RectTransform _rectTransform;
        private Animator _animator;

        private Canvas _canvas;
        private ObjectPool<Transform> _pool;
        /// <summary>
        /// Holds every transform the pool has ever created, so all lines can be sent back before
        /// each rebuild.
        /// </summary>
        private List<Transform> _pooledTransforms;
        private LocalizationService _localeService;

        protected override void Awake() {
            _localeService = ServiceFactory.Instance.Resolve<LocalizationService>();
            // The escaped braces come through the first Format as {0} and {1}. Example: with the
            // default green the result is <color=#00FF00>{0}: </color>{1}, so a later Format with
            // a name and a description colours only the name and the colon.
            _buffFormatString = string.Format("<color=#{0}>{{0}}: </color>{{1}}", ColorUtility.ToHtmlStringRGB(PositiveBuffTextColor));
            _debuffFormatString = string.Format("<color=#{0}>{{0}}: </color>{{1}}", ColorUtility.ToHtmlStringRGB(NegativeBuffTextColor));

            _animationKeyHashLeft = Animator.StringToHash(AnimationKeyLeft);
            _animationKeyHashRight = Animator.StringToHash(AnimationKeyRight);

            _animator = GetComponent<Animator>();
            _pooledTransforms = new List<Transform>();
            // The pool's callbacks only switch a line's GameObject on or off, so a line's
            // visibility follows whether it is in use.
            _pool = new ObjectPool<Transform>(CreateNewPooledTransform, 
                (instance) => {instance.gameObject.SetActive(true); }, 
                (instance) => {instance.gameObject.SetActive(false); }, 4);
            _rectTransform = GetComponent<RectTransform>();
            var newPivot = new Vector2(0.5f, 0.5f);
            // Centring the pivot and anchors makes position the tooltip's centre, which
            // ShowTooltip relies on when it offsets by half the width.
            _rectTransform.pivot = _rectTransform.anchorMax = _rectTransform.anchorMin = newPivot;
            _canvas = GetComponentInParent<Canvas>();

            var corners = new Vector3[4];
            _rectTransform.GetWorldCorners(corners);

            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right in that order,
            // so corners 0 and 3 span the bottom edge. Example: corners at x 1 and x 5 give a half
            // width of 2.
            _halfTooltipWidth = Mathf.Abs(corners[3].x - corners[0].x) / 2.0f;
        }

        private Transform CreateNewPooledTransform() {
            // New lines start under the positive parent, but every create path re-parents them
            // anyway.
            var buffTextTransform = Instantiate(BuffTextPrefab, Vector3.zero, Quaternion.identity, PositiveBuffTextParentTransform);
            buffTextTransform.gameObject.name += "_pooled";
            _pooledTransforms.Add(buffTextTransform);
            return buffTextTransform;
        }

        /// <summary>
        /// Listeners exist only between OnShow and OnHide, so messages sent while the view is
        /// hidden are ignored.
        /// </summary>
        public override void OnShow() {
            MessageRouter.AddListener<ShowStatsTooltipMessage>(OnShowSkillTooltipMessage);
            MessageRouter.AddListener<ClearStatsToolTipMessage>(OnClearStatsToolTip);
        }

        public override void OnHide() {
            HideTooltip();
            MessageRouter.RemoveListener<ShowStatsTooltipMessage>(OnShowSkillTooltipMessage);
            MessageRouter.RemoveListener<ClearStatsToolTipMessage>(OnClearStatsToolTip);
        }

        private void OnClearStatsToolTip(ClearStatsToolTipMessage message) {
            HideTooltip();
        }

        protected void OnShowSkillTooltipMessage(ShowStatsTooltipMessage msg) {
            // An invalid message leaves the current tooltip contents and position untouched.
            if (msg.BuffData == null || msg.Target == null) {
                Debug.LogWarning("[StatsTooltipViewModel]: invalid ShowStatsTooltipMessage message");
                return;
            }
            
            // Looked up once per message and shared by every skill description built below.
            var characterAttributeData = GetCharacterAttributeData(msg.CharacterId);
            var hasPositiveBuffs = false;
            var hasNegativeBuffs = false;
            
            // Every line created so far is returned before the list is rebuilt, so no stale
            // entries stay visible.
            for (var i = 0; i < _pooledTransforms.Count; i++) {
                _pool.RecycleInstance(_pooledTransforms[i]);
            }

            for (var i = 0; i < msg.BuffData.Count; i++) {
                var buffData = msg.BuffData[i];
                
                // These are separate type checks rather than else-if. An entry that matches none
                // of the four types produces no line.
                var bossBuffData = buffData as BossBuffData;
                if (bossBuffData != null) {
                    hasPositiveBuffs = true;
                    CreateBossBuffTransform(bossBuffData, characterAttributeData);
                }
                
                var specialBuffData = buffData as SpecialBuffData;
                if (specialBuffData != null) {
                    hasPositiveBuffs = true;
                    CreateSpecialBuffTransform(specialBuffData, characterAttributeData);
                }
                
                var personalityBuffData = buffData as PersonalityBuffData;
                if (personalityBuffData != null) {
                    hasPositiveBuffs = true;
                    CreatePersonalityBuffTransform(personalityBuffData, characterAttributeData);
                }
                
                var statusEffectBuffData = buffData as StatusEffectBuffData;
                if (statusEffectBuffData != null) {
                    // Boss, special and personality entries always count as positive for the
                    // separator, while status effects count according to their polarity.
                    hasPositiveBuffs = hasPositiveBuffs || statusEffectBuffData.BuffPolarity == EBuffPolarity.Buff;
                    hasNegativeBuffs = hasNegativeBuffs || statusEffectBuffData.BuffPolarity == EBuffPolarity.Debuff;

                    CreateStatusEffectTransform(statusEffectBuffData);
                }
            }

            ShowTooltip(msg.Target);
            // The separator shows only when both lists received at least one entry.
            SeparatorTransform.gameObject.SetActive(hasPositiveBuffs && hasNegativeBuffs);
        }

        private void CreateBossBuffTransform(BossBuffData bossBuffData, CharacterAttributeData characterAttributeData) {
            var skillDescription = _localeService.GetSkillDescription(bossBuffData.BossBuffSkillId, characterAttributeData);
            var skillName = _localeService.GetSkillName(bossBuffData.BossBuffSkillId);

            var buffText = _pool.FetchInstance();
            // worldPositionStays false keeps the prefab's local layout under the new parent. A
            // reused line may come from either list.
            buffText.SetParent(PositiveBuffTextParentTransform, false);
            buffText.GetComponent<Text>().text = string.Format(_buffFormatString, skillName, skillDescription);
        }
        
        private void CreateSpecialBuffTransform(SpecialBuffData specialBuffData, CharacterAttributeData characterAttributeData) {
            var skillDescription = _localeService.GetSkillDescription(specialBuffData.SpecialBuffSkillId, characterAttributeData);
            var skillName = _localeService.GetSkillName(specialBuffData.SpecialBuffSkillId);

            var buffText = _pool.FetchInstance();
            buffText.SetParent(PositiveBuffTextParentTransform, false);
            buffText.GetComponent<Text>().text = string.Format(_buffFormatString, skillName, skillDescription);
        }
        
        private void CreateStatusEffectTransform(StatusEffectBuffData statusEffectBuffData) {
            // Only Buff goes to the positive list. Debuff, or any other polarity value, gets the
            // negative list and the debuff colour.
            var targetParent = statusEffectBuffData.BuffPolarity == EBuffPolarity.Buff ? PositiveBuffTextParentTransform : NegativeBuffTextParentTransform;
            var formatString = statusEffectBuffData.BuffPolarity == EBuffPolarity.Buff ? _buffFormatString : _debuffFormatString;
            var skillName = _localeService.GetLocalizedStatusEffectName(statusEffectBuffData.StatusEffectType);
            var skillDescription = _localeService.GetLocalizedStatusEffectDescription(statusEffectBuffData.StatusEffectType, statusEffectBuffData.Count);

            CreateTransform(targetParent, formatString, skillName, skillDescription);
        }

        private void CreatePersonalityBuffTransform(PersonalityBuffData personalityBuffData, CharacterAttributeData characterAttributeData) {
            // Friendship goes to the positive list, and any other personality type goes to the
            // negative one.
            var targetParent = personalityBuffData.PersonalityBuffType == EPersonalityBuffType.Friendship ? PositiveBuffTextParentTransform : NegativeBuffTextParentTransform;
            var formatString = personalityBuffData.PersonalityBuffType == EPersonalityBuffType.Friendship ? _buffFormatString : _debuffFormatString;
            
            var relatedSkillData = personalityBuffData.RelatedSkill;
            // Here the label is the skill type's description rather than a skill name.
            var skillType = _localeService.GetSkillTypeDescription(relatedSkillData.SkillType, false);
            var skillDescription = _localeService.GetSkillDescription(relatedSkillData.Name, characterAttributeData);
            
            CreateTransform(targetParent, formatString, skillType, skillDescription);
        }

        private void CreateTransform(Transform parentTransform, string formatString, string skillName, string skillDescription) {
            var buffText = _pool.FetchInstance();
            buffText.SetParent(parentTransform, false);
            buffText.GetComponent<Text>().text = string.Format(formatString, skillName, skillDescription);
        }
        
        private static CharacterAttributeData GetCharacterAttributeData(string characterId) {
            CharacterAttributeData characterAttributeData;
            var characterData = ServiceFactory.Instance.Resolve<CharacterFacade>().GetCharacterByGameItemId(characterId);

            if (characterData == null) {
                // An unknown character id logs an error and falls back to fixed attributes, so
                // descriptions can still be formatted.
                characterAttributeData = new CharacterAttributeData(1, 1, 1, 1, 0, 1);
                Debug.LogError("[StatsTooltipViewModel::CreateBuffTransform] No character selected for tooltip information. Creating mock attributes!");
            }
            else {
                characterAttributeData = characterData.GetAttributes();
            }

            return characterAttributeData;
        }

        private int GetSide(Transform targetTransform) {
            // Viewport x runs from 0 at the left edge to 1 at the right, and a target exactly at
            // the centre counts as right. This needs the canvas to have a world camera.
            return _canvas.worldCamera.WorldToViewportPoint(targetTransform.position).x >= 0.5f ? _animationKeyHashRight : _animationKeyHashLeft;
        }

        private void ShowTooltip(Transform targetTransform) {
            var side = GetSide(targetTransform);
            var desiredWorldPosition = targetTransform.position;

            // A target on the left half gets the tooltip to its right, and a target on the right
            // half gets it to its left. Example: with target x 5, half width 2 and adjust 0.3, the
            // centre lands at 7.3 on the left half and at 2.7 on the right half.
            if (side == _animationKeyHashLeft) {
                _animator.SetBool(AnimationKeyRight, false);
                _animator.SetBool(_animationKeyHashLeft, true);
                desiredWorldPosition.x += _halfTooltipWidth + HorizontalOffsetAdjust;
            }
            else {
                _animator.SetBool(_animationKeyHashLeft, false);
                _animator.SetBool(AnimationKeyRight, true);
                desiredWorldPosition.x -= _halfTooltipWidth + HorizontalOffsetAdjust;
            }

            // Only x is shifted, so y and z follow the target.
            _rectTransform.position = desiredWorldPosition;
        }

        private void HideTooltip() {
            // This clears both flags only. The text lines stay as they are until the next message
            // recycles them.
            _animator.SetBool(_animationKeyHashLeft, false);
            _animator.SetBool(AnimationKeyRight, false);
        }
    }
}
