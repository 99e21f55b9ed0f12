/*
 * Drives the manual character claim popup. ManualClaimUpdateMessage is heard from UI
 * initialisation until destroy and stores the character to show. The animator state entry callback
 * then fills the title, name and piece ratio from it, so the message must arrive before that
 * animation state is entered. While shown, animation sound events of the form "playvo <format>"
 * become character voice lines. The two buttons either unlock and select the character and jump to
 * the collection state, or dismiss the claim and close layer 1.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Sound.Prank;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.Audio;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.Queue;
using Branevia.Sound;
using Branevia.UI.Base;
using Branevia.UI.Base.Components;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CharacterManualClaim
{
    public class CharacterManualClaimViewModel : ViewModel
    {
        public PropertyBinding<string> Title;
        public PropertyBinding<string> CharacterName;
        public PropertyBinding<string> Ratio;
        public PropertyBinding<GICharacter> Character;

        private CharacterDataInfo _unlockableCharacter;
        
        public override void OnUiInitialized()
        {
            base.OnUiInitialized();
            MessageRouter.AddListener<ManualClaimUpdateMessage>(OnManualClaimUpdateMessage);
        }

        /// <summary>
        /// Unity calls this on destroy; it pairs with the listener added in OnUiInitialized, which
        /// stays registered while the view is hidden.
        /// </summary>
        private void OnDestroy()
        {
            MessageRouter.RemoveListener<ManualClaimUpdateMessage>(OnManualClaimUpdateMessage);
        }

        public override void OnShow()
        {
            base.OnShow();
            MessageRouter.AddListener<GenericSoundMessage>(OnGenericSoundMessage);
        }

        public override void OnHide()
        {
            base.OnHide();
            MessageRouter.RemoveListener<GenericSoundMessage>(OnGenericSoundMessage);
        }

        public void OnEnterView(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            SetupView();
        }

        private void OnManualClaimUpdateMessage(ManualClaimUpdateMessage message)
        {
            _unlockableCharacter = message.Character;
        }

        private void SetupView()
        {
            LocalizationService localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();

            Character.Value = _unlockableCharacter.GameItem;
            Title.Value = localizationService.Localize("character_manual_claim_title");
            CharacterName.Value = localizationService.Localize(_unlockableCharacter.GameItem.Name + "_name");
            // Current pieces over pieces needed to unlock, e.g. 12 of 20 gives "12/20".
            Ratio.Value = string.Format("{0}/{1}", _unlockableCharacter.Pieces, _unlockableCharacter.PiecesToUnlock());
        }

        public void UnlockCharacterButton()
        {
            QueueService queue = ServiceFactory.Instance.Resolve<QueueService>();
            // The queue is off only while layer 1 is closed, and is on again before the character
            // is unlocked and selected.
            queue.Active = false;
            UIManager.Instance.DisableLayer(1);
            queue.Active = true;
            ServiceFactory.Instance.Resolve<InventoryFacade>().UnlockCharater(_unlockableCharacter);
            ServiceFactory.Instance.Resolve<CollectionFacade>().SelectCharacter(_unlockableCharacter.GameItem.Id);
            MessageRouter.RaiseMessage(new StateFlowComponentInjectStateMessage() { State = "COLLECTION" });
        }

        public void IgnoreCharacterUnlockButton()
        {
            // Character.Value was set from the stored character in SetupView, so this dismisses
            // the character the popup shows.
            ServiceFactory.Instance.Resolve<CollectionFacade>().DismissManualClaimForCharacter(Character.Value.Id);            
            UIManager.Instance.DisableLayer(1);
        }

        private void OnGenericSoundMessage(GenericSoundMessage msg)
        {
            if (!string.IsNullOrEmpty(msg.Identifier) && msg.Identifier.StartsWith("playvo", System.StringComparison.Ordinal))
            {
                // Only the second space-separated token is used, as a format string whose {0}
                // takes the character name, e.g. "vo_{0}_win" for a character named hero gives
                // "vo_hero_win"; further tokens are ignored.
                var identifiers = msg.Identifier.Split(' ');
                if(identifiers.Length < 2)
                {
                    Debug.LogErrorFormat("[CharacterManualClaimViewModel::OnGenericSoundMessage] Invalid formatted string parameter on animation event: {0}", msg.Identifier);
                    return;
                }

                var groupName = string.Format(identifiers[1], _unlockableCharacter.GameItem.Name);
                // Falls back to the family name when no sound group is registered under the
                // character's own name; the fallback group is played without a check.
                if (!DoctorAudio.HasRegisteredSoundGroup(groupName))
                    groupName = string.Format(identifiers[1], _unlockableCharacter.GetFamilyName());
                ServiceFactory.Instance.Resolve<IAudioPlayerFacade>().Play2D(groupName);
            }
        }
    }
}
