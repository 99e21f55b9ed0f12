/*
 * Drives one evolution card. SetData stores an EvolutionModel. OnShow copies the model's level,
 * skill, requirements, badge count and colors into the bindings, and OnHide or OnDisable blanks
 * them through Reset. Cards for levels the character already has are deactivated instead of
 * filled. OnShow subscribes the model to evolution result messages and OnHide unsubscribes it, so
 * the two calls must stay paired. Evolve starts the evolve animation and locks the scroll view;
 * UpdateEvolutionAndSkill later unlocks it and raises the finish message that makes the parent
 * list refetch.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Business.UI.CharacterEvolution.Model;
using Branevia.Pepe.Business.UI.CharacterStats.Model;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Common.Util;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CharacterEvolution
{
    public class CharacterEvolutionItemViewModel : InitializableViewModel
    {
        #region Private and Protected Fields

        /// <summary>
        /// Localization key whose text is used as a format string, with the evolution level passed
        /// as argument 0.
        /// </summary>
        [SerializeField] [UsedImplicitly] private string _titleKey = "tune_up_card_header";
        /// <summary>
        /// Set only through SetData. It stays null when the data is not an EvolutionModel, and
        /// every public action then returns without effect.
        /// </summary>
        protected EvolutionModel _evolutionData;
        private LocalizationService _localizationService;

        [SerializeField, UsedImplicitly] private Color _disabledSkillTypeTextColor;
        [SerializeField, UsedImplicitly] private Color _enabledAttackSkillTextColor;
        [SerializeField, UsedImplicitly] private Color _enabledPassiveSkillTextColor;
        /// <summary>
        /// These two colors feed SkillIconAddGreyColor: the enabled one when this card is the next
        /// evolution, the disabled one otherwise.
        /// </summary>
        [SerializeField, UsedImplicitly] private Color _enabledIconAddGreyColor;
        [SerializeField, UsedImplicitly] private Color _disabledIconAddGreyColor;
        
        #endregion

        #region Public Fields

        public PropertyBinding<int> EvolutionLevel;
        public PropertyBinding<bool> HasData;
        public PropertyBinding<bool> IsNextEvolution;
        public PropertyBinding<bool> CanEvolve;
        public PropertyBinding<System.Collections.Generic.IEnumerable<string>> NotificationBadge;
        public PropertyBinding<bool> IsWaitingEvolveConfirmation;
        public PropertyBinding<Battle.Skills.ISkill> UnlockedSkill;
        public PropertyBinding<string> Title;
        public PropertyBinding<string> UnlockedSkillName;
        public PropertyBinding<string> UnlockedSkillDescription;
        public PropertyBinding<string> UnlockedSkillType;
        public PropertyBinding<bool> UnlockedSkillIsActive;
        public PropertyBinding<System.Collections.Generic.List<MaterialRequirementModel>> Requirements;
        public PropertyBinding<GICharacter> GameCharacter;
        public PropertyBinding<bool> TriggerEvolveAnimation;
        public PropertyBinding<Color> SkillTypeColor;
        public PropertyBinding<Indexed2DValue> TazoIndex;
        public PropertyBinding<Color> SkillIconAddGreyColor;

        #endregion

        #region ViewModel Implementation

        /// <summary>
        /// Resolves the localization service once, because OnShow needs it to build the title.
        /// </summary>
        protected override void Initialize()
        {
            _localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
        }

        public override void SetData(object data)
        {
            base.SetData(data);
            // "as" yields null for any other type, which turns OnShow into a no-op.
            _evolutionData = data as EvolutionModel;
        }

        public override void OnShow()
        {
            base.OnShow();
            if (_evolutionData == null)
            {
                return;
            }

            // Levels the character has already reached are not shown at all. For example, a
            // character at level 2 hides the cards for levels 1 and 2.
            if (!_evolutionData.IsActive)
            {
                gameObject.SetActive(false);
                return;
            }

            HasData.Value = true;
            IsNextEvolution.Value = _evolutionData.IsNextEvolution;
            CanEvolve.Value = _evolutionData.CanEvolve;
            // UnlockedSkill is never null, because EvolutionModel builds a placeholder skill model
            // when the level unlocks no skill.
            UnlockedSkillIsActive.Value = _evolutionData.UnlockedSkill.IsActiveSkill;
            // Pairs the character's rarity, cast to int, with the evolution level.
            TazoIndex.Value = new Indexed2DValue((int) _evolutionData.GameCharacter.Rarity, _evolutionData.EvolutionLevel);
            Title.Value = string.Format(_localizationService.Localize(_titleKey), _evolutionData.EvolutionLevel);
            EvolutionLevel.Value = _evolutionData.EvolutionLevel;
            // The badge count is read per character id, so every card of the same character shows
            // the same count.
            int badgeCount = NotificationBadgeManager.Instance.GetNotificationValue<CharacterEvolutionNotificationBadgeNode>(_evolutionData.GameCharacter.Id, false);
            NotificationBadge.Value = InGameNotificationUtils.FormatSingle(badgeCount);
            IsWaitingEvolveConfirmation.Value = _evolutionData.IsWaitingEvolveConfirmation;
            UnlockedSkill.Value = _evolutionData.UnlockedSkill.Skill;
            UnlockedSkillName.Value = _evolutionData.UnlockedSkill.Name;
            UnlockedSkillDescription.Value = _evolutionData.UnlockedSkill.Description;
            UnlockedSkillType.Value = _evolutionData.UnlockedSkill.SkillType;
            Requirements.Value = _evolutionData.Requirements;
            GameCharacter.Value = _evolutionData.GameCharacter;
            SkillTypeColor.Value = GetSkillTypeColor();
            SkillIconAddGreyColor.Value = _evolutionData.IsNextEvolution ? _enabledIconAddGreyColor : _disabledIconAddGreyColor;

            // Subscribes the model to evolution result messages, which clear its
            // waiting-for-confirmation flag; the matching RemoveListener call is in OnHide.
            _evolutionData.AddListener();
        }

        public override void OnHide()
        {
            base.OnHide();
            // Reset runs even without data, so a reused card never keeps stale values.
            Reset();
            if (_evolutionData == null)
            {
                return;
            }
            _evolutionData.RemoveListener();
        }

        /// <summary>
        /// Disabling the object, including through the SetActive(false) in OnShow, blanks the
        /// bindings but does not remove the model's listener.
        /// </summary>
        private void OnDisable()
        {
            Reset();
        }

        #endregion

        #region Public Features

        /// <summary>
        /// Delegates the material search for all of this level's requirements to the model.
        /// </summary>
        public void FindResources()
        {
            if (_evolutionData == null)
            {
                return;
            }
            _evolutionData.FindResources();
        }

        /// <summary>
        /// Does nothing unless every requirement is met. Otherwise it plays the evolve animation
        /// and raises a scroll reset that disables scroll movement until UpdateEvolutionAndSkill
        /// re-enables it.
        /// </summary>
        public void Evolve()
        {
            if (_evolutionData == null || !_evolutionData.CanEvolve)
            {
                return;
            }
            // The model marks itself as waiting for confirmation only if the character's Evolve
            // call returns true; the animation below is triggered either way.
            _evolutionData.Evolve();
            TriggerEvolveAnimation.Value = true;
            MessageRouter.RaiseMessage(new ScrollRectResetMessage { EnableScrollMovement = false, ResetScrollPosition = true });
        }

        /// <summary>
        /// Stops the evolve animation, except while the model is still waiting for the evolution
        /// result message.
        /// </summary>
        public void DismissEvolve()
        {
            if (_evolutionData == null)
            {
                return;
            }

            // Reads the model field rather than the binding, since the binding is refreshed only
            // in OnShow.
            if (_evolutionData.IsWaitingEvolveConfirmation)
            {
                return;
            }
            TriggerEvolveAnimation.Value = false;
        }

        /// <summary>
        /// Asks skills to update, makes the parent list refetch through
        /// OnFinishCharacterEvolutionMessage, and restores scroll movement.
        /// </summary>
        public void UpdateEvolutionAndSkill()
        {
            MessageRouter.RaiseMessage(new SkillUpdateMessage());
            MessageRouter.RaiseMessage(new OnFinishCharacterEvolutionMessage());
            MessageRouter.RaiseMessage(new ScrollRectResetMessage { EnableScrollMovement = true, ResetScrollPosition = true });
        }

        #endregion

        #region Private Features

        /// <summary>
        /// Marks the skin as locked unless this card is the next evolution. Returns null when the
        /// level unlocks no skin.
        /// </summary>
        private Pepe.Common.MVVM.Bindings.CharacterSkinInfo GetUpdatedSkinInfo()
        {
            Pepe.Common.MVVM.Bindings.CharacterSkinInfo skinInfo = _evolutionData.SkinUnlock;
            if (skinInfo != null)
            {
                skinInfo.IsLocked = !_evolutionData.IsNextEvolution;
            }
            return skinInfo;
        }
        
        /// <summary>
        /// For the next evolution, an active skill gives the attack color and a passive skill the
        /// passive color; every other card gets the disabled color.
        /// </summary>
        private Color GetSkillTypeColor()
        {
            Color skillTypeColor = _disabledSkillTypeTextColor;
            if (_evolutionData.IsNextEvolution)
            {
                skillTypeColor = _evolutionData.UnlockedSkill.IsActiveSkill 
                    ? _enabledAttackSkillTextColor 
                    : _enabledPassiveSkillTextColor;
            }
            return skillTypeColor;
        }

        /// <summary>
        /// Blanks the data bindings. SkillTypeColor, SkillIconAddGreyColor and
        /// TriggerEvolveAnimation keep their last values.
        /// </summary>
        private void Reset()
        {
            Title.Value = string.Empty;
            CanEvolve.Value = false;
            UnlockedSkillIsActive.Value = false;
            TazoIndex.Value = default(Indexed2DValue);
            EvolutionLevel.Value = 0;
            NotificationBadge.Value = null;
            IsWaitingEvolveConfirmation.Value = false;
            UnlockedSkill.Value = null;
            UnlockedSkillName.Value = string.Empty;
            UnlockedSkillDescription.Value = string.Empty;
            UnlockedSkillType.Value = string.Empty;
            Requirements.Value = null;
            GameCharacter.Value = null;
            IsNextEvolution.Value = false;
            HasData.Value = false;
        }

        #endregion
    }
}
