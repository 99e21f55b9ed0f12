/*
 * Turns a link carrying a "character" query value into a command that opens CHARACTER_EVOLUTION,
 * with a SetCollectionCharCommand for that id passed alongside.
 */
using Branevia.Pepe.Business.Manager.DeepLink.Commands;
using UnityEngine;

namespace Branevia.Pepe.Business.Manager.DeepLink.Processors
{
    public class CharacterEvolutionProcessor : IDeepLinkProcessor
    {
        public CharacterEvolutionProcessor()
        {
        }
    
        public IDeepLinkCommand ProcessLink(DeepLinkUrl url)
        {
            //Gets the character id from URI
            if (url.Query.TryGetValue("character", out var characterId))
            {
                IDeepLinkCommand setCharacterCommand = new SetCollectionCharCommand(characterId);
                return new SetUiStatesCommand("CHARACTER_EVOLUTION", setCharacterCommand);
            }
            
            // Without the parameter, logs the raw link and returns no command.
            Debug.LogError($"[{nameof(CharacterEvolutionProcessor)}::ProcessLink] character param not found on {url.RawLink}");
            return null;
        }
    }
}
