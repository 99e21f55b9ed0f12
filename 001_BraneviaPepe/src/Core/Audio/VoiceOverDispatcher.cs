/*
 * Picks and plays a character voice-over event: an upgrade event if a level-up or rank-up message
 * arrived since the last playback, and an unlock event otherwise. OnEnable and OnDisable attach
 * and detach two message handlers on the MessageRouter, and those handlers only record the context
 * in a shared field. PlayVoiceOver reads that field and resets it. It then passes the event name
 * and the selected character's name to the resolved audio facade.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.UI.CharacterStats.Messages;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Core.Audio
{
    public class VoiceOverDispatcher : MonoBehaviour
    {
        /// <summary>
        /// GetEventName only checks for Unlock, so RankUp and LevelUp lead to the same event name.
        /// </summary>
        [UsedImplicitly]
        private enum CollectionContext
        {
            Unlock,
            RankUp,
            LevelUp
        }

        #region Private Fields
        /// <summary>
        /// Defaults to Unlock, the first enum value, and is set back to it once a voice-over event
        /// has been picked, so only the next call after a level-up or rank-up plays the upgrade event.
        /// </summary>
        private CollectionContext _collectionContext;
        #endregion
        //----------------------------------------------------------------------
        private void OnEnable()
        {
            // Handlers are added here and removed in OnDisable, so a disabled component stops
            // changing the context.
            MessageRouter.AddListener<CharacterLevelUpMessage>(HandleCharacterLevelUpMessageReceived);
            MessageRouter.AddListener<CharacterRankUpMessage>(HandleCharacterRankUpMessageReceived);
        }
        //----------------------------------------------------------------------
        private void OnDisable()
        {
            MessageRouter.RemoveListener<CharacterLevelUpMessage>(HandleCharacterLevelUpMessageReceived);
            MessageRouter.RemoveListener<CharacterRankUpMessage>(HandleCharacterRankUpMessageReceived);
        }
        //----------------------------------------------------------------------
        public void PlayVoiceOver()
        {
            var audioFacade = ServiceFactory.Instance.Resolve<IAudioPlayerFacade>(true);
            // If no facade resolves, nothing plays and the context is not reset, so a pending
            // upgrade still applies to the next call.
            if (audioFacade != null)
            {
                string characterName = GetCharacterName();
                string eventName = GetEventName();
                // The reset comes after the event name is read. For example, a level-up followed
                // by two calls plays "character_upgrade" and then "character_unlock".
                _collectionContext = CollectionContext.Unlock;
                audioFacade.PlayVoiceOver(eventName, characterName);
            }
        }
        //----------------------------------------------------------------------
        private static string GetCharacterName()
        {
            // The voice-over argument is the name of the game item behind the character currently
            // selected in the collection.
            var collectionFacade = ServiceFactory.Instance.Resolve<CollectionFacade>();
            CharacterDataInfo selected = collectionFacade.GetSelectedCharacterInfo();
            return selected.GameItem.Name;
        }
        //----------------------------------------------------------------------
        private string GetEventName()
        {
            // Unlock gives "character_unlock"; either upgrade context gives "character_upgrade".
            return _collectionContext == CollectionContext.Unlock ? "character_unlock" : "character_upgrade";
        }
        //----------------------------------------------------------------------
        private void HandleCharacterRankUpMessageReceived(CharacterRankUpMessage obj)
        {
            // The message payload is ignored; whichever message came last sets the context.
            _collectionContext = CollectionContext.RankUp;
        }
        //----------------------------------------------------------------------
        private void HandleCharacterLevelUpMessageReceived(CharacterLevelUpMessage obj)
        {
            _collectionContext = CollectionContext.LevelUp;
        }
        //----------------------------------------------------------------------
    }
}
