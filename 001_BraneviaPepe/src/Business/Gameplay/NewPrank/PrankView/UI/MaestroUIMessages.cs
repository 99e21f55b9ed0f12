/*
 * Declares the UI controller interfaces of the prank battle view (skill input, selection,
 * end-match popup, avatars, status bars and text feedback) together with a set of plain message
 * structs. Most structs carry the arguments of one controller method, such as
 * HealthStatusBarMessage for UpdateHealth or AddStatusBarMessage for AddStatusBar, and several
 * share a method's name. The controllers address characters by ISceneObject rather than by id
 * strings. Every struct is a value type whose reference fields are null in a default instance, so
 * a message built with fields left out carries nulls.
 */
using Branevia.Pepe.Battle;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.Payload;
using Branevia.Pepe.Battle.Skills.Enumeration;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI
{
    /// <summary>
    /// Holds the arguments of IInputController.SetSkills: the attacker plus its prank and passive
    /// skill sequences.
    /// </summary>
    public struct SetAttackerSkills
    {
        public PrankCharacter Attacker;
        public IEnumerable<UISkillInfo> PrankSkills;
        public IEnumerable<UISkillInfo> PassiveSkills;
    }

    public interface IInputController
    {
        /// <summary>
        /// Prank skills and passive skills arrive as two separate UISkillInfo sequences.
        /// </summary>
        void SetSkills(PrankCharacter attacker,
            IEnumerable<UISkillInfo> prankSkills,
            IEnumerable<UISkillInfo> passiveSkills);
        void ShowSkills();
        void HideSkills();
    }

    /// <summary>
    /// Display data for one skill entry. In a default instance Skill and Id are null, IsActive and
    /// IsAvailable are false, both cooldowns and Order are 0, and BgColor is Unity's all-zero
    /// Color, which is fully transparent black.
    /// </summary>
    public struct UISkillInfo
    {
        public ISkill Skill;
        public string Id;
        public bool IsActive;
        public Color BgColor;
        public int CurrentCooldown;
        public int MaxCooldown;
        public int Order;
        public bool IsAvailable;
        
    }

    public struct SetSelectedAttacker
    {
        public ISceneObject SelectedAttacker;
    }

    /// <summary>
    /// Holds SetSelectedDefender's arguments, but its field order (IsNemesis before SkipTransition)
    /// differs from the method's parameter order (skipTransition before isNemesis).
    /// </summary>
    public struct SetSelectedDefender
    {
        public ISceneObject SelectedDefender;
        public bool IsNemesis;
        public bool SkipTransition;
    }

    public interface ISelectionController
    {
        void SetSelectedAttacker(ISceneObject sceneObject);
        void ShowAttackerSelection();
        void HideAttackerSelection();

        /// <summary>
        /// The two adjacent bool parameters still compile if swapped, so callers must pass
        /// skipTransition first and isNemesis second.
        /// </summary>
        void SetSelectedDefender(ISceneObject sceneObject, bool skipTransition, bool isNemesis);
        void ShowDefenderSelection();
        void HideDefenderSelection();
        /// <summary>
        /// Parameters come in the order allied, enemy, nemesis, while the PingPrankTargets struct
        /// declares its fields as allied, nemesis, enemy.
        /// </summary>
        void PingPrankTargets(
            IList<ISceneObject> alliedSceneObjects, 
            IList<ISceneObject> enemySceneObjects, 
            IList<ISceneObject> nemesisSceneObjects
            );
        /// <summary>
        /// The first argument is the current defender and the second the invalid one, matching
        /// SelectedTarget and InvalidTarget in the struct below.
        /// </summary>
        void InvalidDefenderSelection(ISceneObject currentDefender, ISceneObject invalidDefender);
    }

    public struct PingPrankTargets
    {
        public IList<ISceneObject> AlliedTargets;
        public IList<ISceneObject> NemesisTargets;
        public IList<ISceneObject> EnemyTargets;
    }

    public struct InvalidDefenderSelection
    {
        public ISceneObject SelectedTarget;
        public ISceneObject InvalidTarget;
    }

    public interface IPopupController
    {
        /// <summary>
        /// Takes win, crate and campaign flags beyond what IUIManager.ShowEndMatch has, which is
        /// only the battle instance and the star count.
        /// </summary>
        void ShowEndMatchPopup(BattleInstance endedBattleInstance, int stars, bool wonBattle, bool wonCrate, bool isCampaignBattle);
    }

    /// <summary>
    /// ItemsList is a List reference, so a default instance holds null and a copied struct shares
    /// the same list.
    /// </summary>
    public struct PreviewChangedMessage
    {
        public List<UIRewardType> ItemsList;
    }

    public interface IAvatarController
    {
        void ShowAvatars();
        void HideAvatars();
        /// <summary>
        /// Attacker and defender setup take the same eight values in the same order, and
        /// UIAvatarInfo holds that set as fields.
        /// </summary>
        void SetupAttackerAvatar(
            string characterId, 
            ECharacterArchetype archetype,
            int level,
            int quality,
            int evolution,
            int currentHealth,
            int maxHealth,
            float actionTimerValue
            );
        void SetupDefenderAvatar(string characterId, ECharacterArchetype archetype,
            int level,
            int quality,
            int evolution,
	        int currentHealth,
            int maxHealth,
            float actionTimerValue);
    }

    /// <summary>
    /// ActionTimer corresponds to the actionTimerValue parameter of the avatar setup methods.
    /// </summary>
    public struct UIAvatarInfo
    {
        public string CharacterId;
        public ECharacterArchetype Archetype;
        public int Level;
        public int Quality;
        public int Evolution;
        public int CurrentHealth;
        public int MaxHealth;
        public float ActionTimer;
    }

    public struct UISkillAndAttackerInfo
    {
        public UISkillInfo Skill;
        public PrankCharacter Character;
    }
    
    /// <summary>
    /// Mirrors the arguments of UpdateHealth; AnimateTransition is false unless set.
    /// </summary>
    public struct HealthStatusBarMessage
    {
        public ISceneObject SceneObject;
        public int Current;
        public int Max;
        public bool AnimateTransition;
    }

    /// <summary>
    /// A three-member enum (ActionSpeed = 0, Defense = 1, Attack = 2); the status-effect messages
    /// below use EStatusEffectType rather than this type.
    /// </summary>
    public enum StatEffectType
    {
        ActionSpeed,
        Defense,
        Attack
    }

    /// <summary>
    /// Carries an effect type, a polarity and a ChangeCount, whereas UpdateStatusEffect takes an
    /// ApplyStatusEffectFeedbackPayload, so this struct does not copy that call one to one.
    /// </summary>
    public struct StatusEffectStatusBarMessage
    {
        public ISceneObject SceneObject;
        public EStatusEffectType StatusEffectType;
        public EBuffPolarity BuffPolarity;
        public int ChangeCount;
    }

    /// <summary>
    /// Carries a ToggleValue flag and a BuffPolarity, while the controller instead has separate Add
    /// and Remove methods taking only the scene object and the skill.
    /// </summary>
    public struct PersonalityStatusBarMessage
    {
        public ISceneObject SceneObject;
        public ISkill RelatedSkill;
        public EBuffPolarity BuffPolarity;
        public bool ToggleValue;
    }

    /// <summary>
    /// Mirrors UpdateActionTimer's fromValue, toValue and animationDuration arguments under shorter
    /// names.
    /// </summary>
    public struct ActionTimerStatusBarMessage
    {
        public ISceneObject SceneObject;
        public float FromValue;
        public float ToValue;
        public float Duration;
    }

    public struct ActionTimerPingMessage
    {
        public ISceneObject SceneObject;
    }

    public struct PingStatusEffectStatusBarMessage
    {
        public ISceneObject SceneObject;
        public EStatusEffectType StatusEffectType;
    }

    public interface ICharacterStatusBarController
    {
        /// <summary>
        /// Only AddStatusBar takes a characterId and a tutorial marker prefix; every other method
        /// here takes the ISceneObject and no characterId.
        /// </summary>
        void AddStatusBar(string characterId, ISceneObject sceneObject, string tutorialMarkerPrefix);
        void RemoveStatusBar(ISceneObject sceneObject);
        void ShowStatusBar(ISceneObject sceneObject, bool visibility);
        void UpdateHealth(ISceneObject sceneObject, int currentHealth, int maxHealth, bool animateTransition);

        void UpdateStatusEffect(
            ISceneObject sceneObject,
            ApplyStatusEffectFeedbackPayload feedbackPayload);

        void UpdateActionTimer(
            ISceneObject sceneObject,
            float fromValue,
            float toValue,
            float animationDuration);

        void AddPersonalitySkillBuff(ISceneObject sceneObject, ISkill relatedSkill);
        void RemovePersonalitySkillBuff(ISceneObject sceneObject, ISkill relatedSkill);

        /// <summary>
        /// Boss and special buffs each use separate add and remove payload types here, while
        /// BossBuffStatusBarMessage and SpecialBuffStatusBarMessage carry a skill id and a Count
        /// instead.
        /// </summary>
        void AddBossBuff(
            ISceneObject sceneObject,
            GrantBossBuffFeedbackPayload feedbackPayload);

        void RemoveBossBuff(
            ISceneObject sceneObject,
            RemoveBossBuffFeedbackPayload feedbackPayload);

        void AddSpecialBuff(
            ISceneObject sceneObject,
            GrantSpecialBuffFeedbackPayload feedbackPayload);

        void RemoveSpecialBuff(
            ISceneObject sceneObject,
            RemoveSpecialBuffFeedbackPayload feedbackPayload);

        void PingActionTime(ISceneObject sceneObject);
        void PingStatusEffect(ISceneObject sceneObject, EStatusEffectType statusEffectType);
    }

    public struct AddStatusBarMessage
    {
        public string CharacterId;
        public ISceneObject SceneObject;
        public string TutorialMarkerPrefix;
    }

    public struct RemoveStatusBarMessage
    {
        public ISceneObject SceneObject;
    }

    public struct ShowStatusBarMessage
    {
        public ISceneObject SceneObject;
        public bool Visibility;
    }

    public struct SpecialBuffStatusBarMessage
    {
        public ISceneObject SceneObject;
        public string SpecialBuffSkillId;
        public int Count;
    }

    public struct BossBuffStatusBarMessage
    {
        public ISceneObject SceneObject;
        public string BossBuffSkillId;
        public int Count;
    }

    /// <summary>
    /// Each of the nine TextFeedbackMessage structs pairs a scene object with one payload type, and
    /// that type matches one Show method of ICharacterTextFeedbackController. For example,
    /// GrantStatusEffectResistancePayload goes to the second ShowGrantResistanceText overload.
    /// </summary>
    public struct TextFeedbackMessageDamageFeedbackPayload
    {
        public ISceneObject SceneObject;
        public DamageFeedbackPayload FeedbackPayload;
    }
    
    public struct TextFeedbackMessageHealFeedbackPayload
    {
        public ISceneObject SceneObject;
        public HealFeedbackPayload FeedbackPayload;
    }
    
    public struct TextFeedbackMessageApplyStatusEffectFeedbackPayload
    {
        public ISceneObject SceneObject;
        public ApplyStatusEffectFeedbackPayload FeedbackPayload;
    }
    
    public struct TextFeedbackMessageCounterFeedbackPayload
    {
        public ISceneObject SceneObject;
        public CounterFeedbackPayload FeedbackPayload;
    }
    
    public struct TextFeedbackMessageCooldownFeedbackPayload
    {
        public ISceneObject SceneObject;
        public CooldownFeedbackPayload FeedbackPayload;
    }
    
    public struct TextFeedbackMessageGrantPrankEffectResistancePayload
    {
        public ISceneObject SceneObject;
        public GrantPrankEffectResistancePayload FeedbackPayload;
    }
    
    public struct TextFeedbackMessageGrantStatusEffectResistancePayload
    {
        public ISceneObject SceneObject;
        public GrantStatusEffectResistancePayload FeedbackPayload;
    }
    
    public struct TextFeedbackMessagePrankEffectResistedPayload
    {
        public ISceneObject SceneObject;
        public PrankEffectResistedPayload FeedbackPayload;
    }
    
    public struct TextFeedbackMessageStatusEffectResistedPayload
    {
        public ISceneObject SceneObject;
        public StatusEffectResistedPayload FeedbackPayload;
    }

    public interface ICharacterTextFeedbackController
    {
        void ResetTextFeedbackSystem();
        void AddTextFeedback(ISceneObject sceneObject);
        void ShowDamageText(ISceneObject sceneObject, DamageFeedbackPayload feedbackPayload);
        void ShowHealText(ISceneObject sceneObject, HealFeedbackPayload feedbackPayload);

        void ShowStatusEffectText(ISceneObject sceneObject, ApplyStatusEffectFeedbackPayload feedbackPayload);

        void ShowCounterText(ISceneObject sceneObject, CounterFeedbackPayload feedbackPayload);
        void ShowCooldownReducedText(ISceneObject sceneObject, CooldownFeedbackPayload feedbackPayload);
        /// <summary>
        /// ShowGrantResistanceText and ShowResistText are overloaded on payload type, so the
        /// compile-time type of the payload decides which one runs.
        /// </summary>
        void ShowGrantResistanceText(ISceneObject sceneObject, GrantPrankEffectResistancePayload feedbackPayload);
        void ShowGrantResistanceText(ISceneObject sceneObject, GrantStatusEffectResistancePayload feedbackPayload);
        void ShowResistText(ISceneObject sceneObject, PrankEffectResistedPayload feedbackPayload);
        void ShowResistText(ISceneObject sceneObject, StatusEffectResistedPayload feedbackPayload);
        void HideAllText();
    }
    
    /// <summary>
    /// Carries only an ISceneObject, the same single argument that AddTextFeedback takes.
    /// </summary>
    public struct InitializeTextFeedbackMessage
    {
        public ISceneObject SceneObject;
    }
}
