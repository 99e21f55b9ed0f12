/*
 * Gives the battle view one UI object that implements all seven controller interfaces, so callers
 * can drive popups, selection, skills, avatars, status bars and floating text through it.
 * Selection and skill calls go to the SelectionController and InputController built in the
 * constructor. Every other method copies its arguments into a message object and raises it with
 * MessageRouter.RaiseMessage, so the visible work is done by whatever listens for that message
 * type. The class keeps no state besides the two controllers and returns nothing, so it sets no
 * call order of its own.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Battle;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.Payload;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI
{
    public class PepeUIView :
        IUIView,
        IPopupController,
        IInputController,
        ISelectionController,
        IAvatarController,
        ICharacterStatusBarController,
        ICharacterTextFeedbackController
    {
        /// <summary>
        /// Receives SetSkills, ShowSkills and HideSkills; being readonly, it is fixed for the life
        /// of this view.
        /// </summary>
        private readonly IInputController _inputController;
        /// <summary>
        /// Receives every attacker and defender selection call and the target ping;
        /// SelectionController raises its own messages on MessageRouter, so selection reaches
        /// listeners through the same router as the rest of this class.
        /// </summary>
        private readonly ISelectionController _selectionController;

        /// <summary>
        /// Builds the concrete controllers directly instead of taking them as arguments, so each
        /// PepeUIView owns its own pair and no other implementation can be passed in.
        /// </summary>
        public PepeUIView()
        {
            _inputController = new InputController();
            _selectionController = new SelectionController();
        }

        /// <summary>
        /// Shows no popup itself: it copies the five arguments into an EndMatchMessage and raises
        /// it, leaving display to subscribers; stars is passed on unchecked, so any range rule
        /// belongs to the receiver.
        /// </summary>
        public void ShowEndMatchPopup(BattleInstance endedBattleInstance, int stars, bool wonBattle, bool wonCrate, bool isCampaignBattle)
        {
            EndMatchMessage message = new EndMatchMessage
            {
                EndedBattleInstance = endedBattleInstance,
                Stars = stars,
                WonBattle = wonBattle,
                WonCrate = wonCrate,
                IsCampaignBattle = isCampaignBattle
            };
            MessageRouter.RaiseMessage(message);
        }

        /// <summary>
        /// This and the other selection methods down to InvalidDefenderSelection forward their
        /// arguments unchanged to the selection controller.
        /// </summary>
        public void SetSelectedAttacker(ISceneObject sceneObject)
        {
            _selectionController.SetSelectedAttacker(sceneObject);
        }

        public void ShowAttackerSelection()
        {
            _selectionController.ShowAttackerSelection();
        }

        public void HideAttackerSelection()
        {
            _selectionController.HideAttackerSelection();
        }

        /// <summary>
        /// skipTransition and isNemesis are not read here, only handed on for the
        /// SetSelectedDefender message.
        /// </summary>
        public void SetSelectedDefender(ISceneObject sceneObject, bool skipTransition, bool isNemesis)
        {
            _selectionController.SetSelectedDefender(sceneObject, skipTransition, isNemesis);
        }

        public void ShowDefenderSelection()
        {
            _selectionController.ShowDefenderSelection();
        }

        public void HideDefenderSelection()
        {
            _selectionController.HideDefenderSelection();
        }

        /// <summary>
        /// All three target groups, allied, enemy and nemesis, are forwarded in one call, so a
        /// listener receives them together rather than one ping per group.
        /// </summary>
        public void PingPrankTargets(IList<ISceneObject> alliedSceneObjects, IList<ISceneObject> enemySceneObjects, IList<ISceneObject> nemesisSceneObjects)
        {
            _selectionController.PingPrankTargets(alliedSceneObjects, enemySceneObjects, nemesisSceneObjects);
        }
        
        /// <summary>
        /// Both the defender that stays selected and the one that was rejected are sent, so the UI
        /// can react to both in one message.
        /// </summary>
        public void InvalidDefenderSelection(ISceneObject currentDefender, ISceneObject invalidDefender)
        {
            _selectionController.InvalidDefenderSelection(currentDefender, invalidDefender);
        }

        /// <summary>
        /// Skill calls go to the input controller rather than straight to the router; attacker,
        /// active skills and passives are passed on as given.
        /// </summary>
        public void SetSkills(PrankCharacter attacker, IEnumerable<UISkillInfo> skills, IEnumerable<UISkillInfo> passives)
        {
            _inputController.SetSkills(attacker, skills, passives);
        }

        public void ShowSkills()
        {
            _inputController.ShowSkills();
        }

        public void HideSkills()
        {
            _inputController.HideSkills();
        }

        /// <summary>
        /// Show and hide raise two different message types with no data set, so a listener tells
        /// them apart by type alone.
        /// </summary>
        public void ShowAvatars()
        {
            MessageRouter.RaiseMessage(new ShowAvatarMessage());
        }

        public void HideAvatars()
        {
            MessageRouter.RaiseMessage(new HideAvatarMessage());
        }

        /// <summary>
        /// Copies the eight arguments into a UIAvatarInfo, with actionTimerValue landing in
        /// ActionTimer; SetupDefenderAvatar builds the same info and only wraps it in
        /// DefenderAvatarUpdateMessage, so listeners tell attacker from defender by message type.
        /// </summary>
        public void SetupAttackerAvatar(string characterId, ECharacterArchetype archetype, int level, int quality, int evolution, 
            int currentHealth, int maxHealth, float actionTimerValue)
        {
            UIAvatarInfo info = new UIAvatarInfo
            {
                CharacterId = characterId,
                Archetype = archetype,
                Level = level,
                Quality = quality,
                Evolution = evolution,
                CurrentHealth = currentHealth,
                MaxHealth = maxHealth,
                ActionTimer = actionTimerValue
            };
            MessageRouter.RaiseMessage(new AttackerAvatarUpdateMessage { Info = info });
        }

        /// <summary>
        /// The initializer repeats SetupAttackerAvatar's field by field; a field added to
        /// UIAvatarInfo has to be set in both methods.
        /// </summary>
        public void SetupDefenderAvatar(string characterId, ECharacterArchetype archetype, int level, int quality, int evolution, 
            int currentHealth, int maxHealth, float actionTimerValue)
        {
            UIAvatarInfo info = new UIAvatarInfo
            {
                CharacterId = characterId,
                Archetype = archetype,
                Level = level,
                Quality = quality,
                Evolution = evolution,
                CurrentHealth = currentHealth,
                MaxHealth = maxHealth,
                ActionTimer = actionTimerValue
            };
            MessageRouter.RaiseMessage(new DefenderAvatarUpdateMessage{Info = info});
        }

        /// <summary>
        /// characterId and tutorialMarkerPrefix are sent only here; the other status-bar messages
        /// in this class carry the ISceneObject without characterId.
        /// </summary>
        public void AddStatusBar(string characterId, ISceneObject sceneObject, string tutorialMarkerPrefix)
        {
            MessageRouter.RaiseMessage(new AddStatusBarMessage{CharacterId = characterId, SceneObject = sceneObject, TutorialMarkerPrefix = tutorialMarkerPrefix});
        }

        public void RemoveStatusBar(ISceneObject sceneObject)
        {
            MessageRouter.RaiseMessage(new RemoveStatusBarMessage {SceneObject = sceneObject});
        }

        /// <summary>
        /// true and false both travel in this one message as Visibility, unlike avatars, which use
        /// separate show and hide message types.
        /// </summary>
        public void ShowStatusBar(ISceneObject sceneObject, bool visibility)
        {
            MessageRouter.RaiseMessage(new ShowStatusBarMessage {SceneObject = sceneObject, Visibility = visibility});
        }

        /// <summary>
        /// Sends both health values and the animation flag untouched, e.g. currentHealth 40 and
        /// maxHealth 100 raise Current 40 and Max 100; no clamping or ratio is computed here.
        /// </summary>
        public void UpdateHealth(ISceneObject sceneObject, int currentHealth, int maxHealth, bool animateTransition)
        {
            MessageRouter.RaiseMessage(new HealthStatusBarMessage
                                       {
                                           SceneObject = sceneObject,
                                           Current = currentHealth,
                                           Max = maxHealth,
                                           AnimateTransition = animateTransition
                                       });
        }

        /// <summary>
        /// The payload object itself is not attached: only BuffPolarity, ChangeCount and
        /// StatusEffectType are copied out of it into the message.
        /// </summary>
        public void UpdateStatusEffect(ISceneObject sceneObject, ApplyStatusEffectFeedbackPayload feedbackPayload)
        {
            MessageRouter.RaiseMessage(new StatusEffectStatusBarMessage
                                       {
                                           SceneObject = sceneObject,
                                           BuffPolarity = feedbackPayload.BuffPolarity,
                                           ChangeCount = feedbackPayload.ChangeCount,
                                           StatusEffectType = feedbackPayload.StatusEffectType
                                       });
        }

        /// <summary>
        /// Add and remove raise the same PersonalityStatusBarMessage with BuffPolarity fixed at
        /// Buff and differ only in ToggleValue, true here and false in RemovePersonalitySkillBuff;
        /// relatedSkill goes along unchanged.
        /// </summary>
        public void AddPersonalitySkillBuff(ISceneObject sceneObject, ISkill relatedSkill)
        {
            MessageRouter.RaiseMessage(new PersonalityStatusBarMessage
                                       {
                                           SceneObject = sceneObject,
                                           BuffPolarity = EBuffPolarity.Buff,
                                           RelatedSkill = relatedSkill,
                                           ToggleValue = true
                                       });
        }

        public void RemovePersonalitySkillBuff(ISceneObject sceneObject, ISkill relatedSkill)
        {
            MessageRouter.RaiseMessage(new PersonalityStatusBarMessage
                                       {
                                           SceneObject = sceneObject,
                                           BuffPolarity = EBuffPolarity.Buff,
                                           RelatedSkill = relatedSkill,
                                           ToggleValue = false
                                       });
        }

        /// <summary>
        /// Add and remove share BossBuffStatusBarMessage and differ only in Count, 1 here and -1 in
        /// RemoveBossBuff; SceneObject and BossBuffSkillId are read from feedbackPayload.
        /// </summary>
        public void AddBossBuff(ISceneObject sceneObject, GrantBossBuffFeedbackPayload feedbackPayload)
        {
            MessageRouter.RaiseMessage(new BossBuffStatusBarMessage
                                       {
                                           SceneObject = feedbackPayload.SceneObject,
                                           BossBuffSkillId = feedbackPayload.BossBuffSkillId,
                                           Count = 1
                                       });
        }

        public void RemoveBossBuff(ISceneObject sceneObject, RemoveBossBuffFeedbackPayload feedbackPayload)
        {
            MessageRouter.RaiseMessage(new BossBuffStatusBarMessage
                                       {
                                           SceneObject = feedbackPayload.SceneObject,
                                           BossBuffSkillId = feedbackPayload.BossBuffSkillId,
                                           Count = -1
                                       });
        }

        /// <summary>
        /// Follows the boss buff pair with SpecialBuffStatusBarMessage: Count 1 when granted and -1
        /// in RemoveSpecialBuff, with SceneObject and SpecialBuffSkillId read from the payload.
        /// </summary>
        public void AddSpecialBuff(ISceneObject sceneObject, GrantSpecialBuffFeedbackPayload feedbackPayload)
        {
            MessageRouter.RaiseMessage(new SpecialBuffStatusBarMessage
                                       {
                                           SceneObject = feedbackPayload.SceneObject,
                                           SpecialBuffSkillId = feedbackPayload.SpecialBuffSkillId,
                                           Count = 1
                                       });
        }

        public void RemoveSpecialBuff(ISceneObject sceneObject, RemoveSpecialBuffFeedbackPayload feedbackPayload)
        {
            MessageRouter.RaiseMessage(new SpecialBuffStatusBarMessage
                                       {
                                           SceneObject = feedbackPayload.SceneObject,
                                           SpecialBuffSkillId = feedbackPayload.SpecialBuffSkillId,
                                           Count = -1
                                       });
        }

        /// <summary>
        /// Passes both ends of the timer change and the animation length unchecked, e.g. fromValue
        /// 0.2, toValue 0.6 and animationDuration 0.5 raise FromValue 0.2, ToValue 0.6 and Duration
        /// 0.5.
        /// </summary>
        public void UpdateActionTimer(ISceneObject sceneObject, float fromValue, float toValue, float animationDuration)
        {
            MessageRouter.RaiseMessage(new ActionTimerStatusBarMessage
                                       {
                                           SceneObject = sceneObject,
                                           FromValue = fromValue,
                                           ToValue = toValue,
                                           Duration = animationDuration
                                       });
        }

        /// <summary>
        /// The action-time ping carries only the scene object; PingStatusEffect below adds the
        /// effect type.
        /// </summary>
        public void PingActionTime(ISceneObject sceneObject)
        {
            MessageRouter.RaiseMessage(new ActionTimerPingMessage {SceneObject = sceneObject});
        }

        /// <summary>
        /// The effect type enum is written with a partly qualified name, Battle.Skills.Enumeration,
        /// because that namespace is not among this file's using directives.
        /// </summary>
        public void PingStatusEffect(ISceneObject sceneObject, Battle.Skills.Enumeration.EStatusEffectType statusEffectType)
        {
            MessageRouter.RaiseMessage(new PingStatusEffectStatusBarMessage {SceneObject = sceneObject, StatusEffectType = statusEffectType});
        }

        /// <summary>
        /// Raises a message with no data, separate from HideAllText's message type, so listeners
        /// can handle a reset and a hide differently.
        /// </summary>
        public void ResetTextFeedbackSystem()
        {
            MessageRouter.RaiseMessage(new ResetTextFeedbackSystemMessage());
        }

        /// <summary>
        /// Raises InitializeTextFeedbackMessage for one scene object; it is a different message
        /// type from the per-event text raised by the Show*Text methods below.
        /// </summary>
        public void AddTextFeedback(ISceneObject sceneObject)
        {
            MessageRouter.RaiseMessage(new InitializeTextFeedbackMessage {SceneObject = sceneObject});
        }

        /// <summary>
        /// Each public Show*Text method forwards to a RaiseTextFeedbackMessage overload; overload
        /// resolution on the payload type picks the matching TextFeedbackMessage struct of that payload.
        /// </summary>
        public void ShowDamageText(ISceneObject sceneObject, DamageFeedbackPayload feedbackPayload)
        {
            RaiseTextFeedbackMessage(sceneObject, feedbackPayload);
        }

        public void ShowHealText(ISceneObject sceneObject, HealFeedbackPayload feedbackPayload)
        {
            RaiseTextFeedbackMessage(sceneObject, feedbackPayload);
        }

        public void ShowStatusEffectText(ISceneObject sceneObject, ApplyStatusEffectFeedbackPayload feedbackPayload)
        {
            RaiseTextFeedbackMessage(sceneObject, feedbackPayload);
        }

        public void ShowCounterText(ISceneObject sceneObject, CounterFeedbackPayload feedbackPayload)
        {
            RaiseTextFeedbackMessage(sceneObject, feedbackPayload);
        }

        public void ShowCooldownReducedText(ISceneObject sceneObject, CooldownFeedbackPayload feedbackPayload)
        {
            RaiseTextFeedbackMessage(sceneObject, feedbackPayload);
        }
        
        /// <summary>
        /// Two ShowGrantResistanceText overloads take different resistance payloads; the compiler
        /// chooses by the payload's static type, and each raises its own message type.
        /// </summary>
        public void ShowGrantResistanceText(ISceneObject sceneObject, GrantPrankEffectResistancePayload feedbackPayload)
        {
            RaiseTextFeedbackMessage(sceneObject, feedbackPayload);
        }

        public void ShowGrantResistanceText(ISceneObject sceneObject, GrantStatusEffectResistancePayload feedbackPayload)
        {
            RaiseTextFeedbackMessage(sceneObject, feedbackPayload);
        }

        /// <summary>
        /// ShowResistText follows the same pattern: one overload for a resisted prank effect and
        /// one for a resisted status effect, each raising a different message.
        /// </summary>
        public void ShowResistText(ISceneObject sceneObject, PrankEffectResistedPayload feedbackPayload)
        {
            RaiseTextFeedbackMessage(sceneObject, feedbackPayload);
        }
        
        public void ShowResistText(ISceneObject sceneObject, StatusEffectResistedPayload feedbackPayload)
        {
            RaiseTextFeedbackMessage(sceneObject, feedbackPayload);
        }

        /// <summary>
        /// Carries no scene object, so it is one broadcast for all text feedback rather than a
        /// per-object call.
        /// </summary>
        public void HideAllText()
        {
            MessageRouter.RaiseMessage(new HideAllTextFeedbackMessage());
        }

        /// <summary>
        /// One overload per payload type raises that payload's own message struct, which is what
        /// listeners subscribe to; adding a new payload type needs a new overload here and in the
        /// public method.
        /// </summary>
        private static void RaiseTextFeedbackMessage(ISceneObject sceneObject, DamageFeedbackPayload feedbackPayload)
        {
            // Each message type name is TextFeedbackMessage followed by the payload type name,
            // e.g. TextFeedbackMessageDamageFeedbackPayload for damage; the overloads are static
            // because they use no instance state.
            MessageRouter.RaiseMessage(
                new TextFeedbackMessageDamageFeedbackPayload
                {
                    SceneObject = sceneObject,
                    FeedbackPayload = feedbackPayload
                }
            );
        }

        private static void RaiseTextFeedbackMessage(ISceneObject sceneObject, HealFeedbackPayload feedbackPayload)
        {
            MessageRouter.RaiseMessage(
                new TextFeedbackMessageHealFeedbackPayload
                {
                    SceneObject = sceneObject,
                    FeedbackPayload = feedbackPayload
                }
            );
        }

        private static void RaiseTextFeedbackMessage(ISceneObject sceneObject, ApplyStatusEffectFeedbackPayload feedbackPayload)
        {
            MessageRouter.RaiseMessage(
                new TextFeedbackMessageApplyStatusEffectFeedbackPayload
                {
                    SceneObject = sceneObject,
                    FeedbackPayload = feedbackPayload
                }
            );
        }

        private static void RaiseTextFeedbackMessage(ISceneObject sceneObject, CounterFeedbackPayload feedbackPayload)
        {
            MessageRouter.RaiseMessage(
                new TextFeedbackMessageCounterFeedbackPayload
                {
                    SceneObject = sceneObject,
                    FeedbackPayload = feedbackPayload
                }
            );
        }

        private static void RaiseTextFeedbackMessage(ISceneObject sceneObject, CooldownFeedbackPayload feedbackPayload)
        {
            MessageRouter.RaiseMessage(
                new TextFeedbackMessageCooldownFeedbackPayload
                {
                    SceneObject = sceneObject,
                    FeedbackPayload = feedbackPayload
                }
            );
        }
        
        private static void RaiseTextFeedbackMessage(ISceneObject sceneObject, GrantPrankEffectResistancePayload feedbackPayload)
        {
            MessageRouter.RaiseMessage(
                new TextFeedbackMessageGrantPrankEffectResistancePayload
                {
                    SceneObject = sceneObject,
                    FeedbackPayload = feedbackPayload
                }
            );
        }

        private static void RaiseTextFeedbackMessage(ISceneObject sceneObject, GrantStatusEffectResistancePayload feedbackPayload)
        {
            MessageRouter.RaiseMessage(
                new TextFeedbackMessageGrantStatusEffectResistancePayload
                {
                    SceneObject = sceneObject,
                    FeedbackPayload = feedbackPayload
                }
            );
        }
        
        private static void RaiseTextFeedbackMessage(ISceneObject sceneObject, PrankEffectResistedPayload feedbackPayload)
        {
            MessageRouter.RaiseMessage(
                new TextFeedbackMessagePrankEffectResistedPayload
                {
                    SceneObject = sceneObject,
                    FeedbackPayload = feedbackPayload
                }
            );
        }
        
        private static void RaiseTextFeedbackMessage(ISceneObject sceneObject, StatusEffectResistedPayload feedbackPayload)
        {
            MessageRouter.RaiseMessage(
                new TextFeedbackMessageStatusEffectResistedPayload
                {
                    SceneObject = sceneObject,
                    FeedbackPayload = feedbackPayload
                }
            );
        }
    }
}
