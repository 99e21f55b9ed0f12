/*
 * Builds a SetUnlockCharacterCommand from the link's "character" query value, passing the id, the
 * UI state to open next and a SetCollectionCharCommand for the same id.
 */
using Branevia.Pepe.Business.Manager.DeepLink.Commands;
using UnityEngine;

namespace Branevia.Pepe.Business.Manager.DeepLink.Processors
{
    public class UnlockCharacterProcessor : IDeepLinkProcessor
    {

        public UnlockCharacterProcessor()
        {
        }
    
        public IDeepLinkCommand ProcessLink(DeepLinkUrl url)
        {
            IDeepLinkCommand setCharacterCommand = null;
            
            //Gets the character id from URI
            if (url.Query.TryGetValue("character", out var characterId))
            {
                setCharacterCommand = new SetCollectionCharCommand(characterId);
            }
            else
            {
                Debug.LogError($"[{nameof(CharacterEvolutionProcessor)}::ProcessLink] character param not found on {url.RawLink}");
                return null;
            }

            // A "goto" query value overrides the next state; otherwise COLLECTION_STATS is used.
            if (!url.Query.TryGetValue("goto", out string nextUiState)) {
                nextUiState = "COLLECTION_STATS";
            }

            return new SetUnlockCharacterCommand(characterId, nextUiState, setCharacterCommand);
        }
    }
}
