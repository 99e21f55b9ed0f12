/*
 * Deep link command that looks up a character by name and selects its game item in the collection;
 * an unknown name is logged as an error and nothing is selected.
 */
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Manager.DeepLink.Commands
{
    public class SetCollectionCharCommand : BaseDeepLinkCommand
    {
        private readonly string _charName;

        public SetCollectionCharCommand(string charName, IDeepLinkCommand parent = null) : base(parent)
        {
            _charName = charName;
        }

        protected override void Run()
        {
            var characterFacade = ServiceFactory.Instance.Resolve<CharacterFacade>();
            var characterInfo = characterFacade.GetCharacterByName(_charName);
            if (characterInfo != null)
            {
                var collectionFacade = ServiceFactory.Instance.Resolve<CollectionFacade>();
                // The collection facade is addressed by the game item id, not by the character
                // name.
                collectionFacade.SelectCharacter(characterInfo.GameItem.Id);
            }
            else
            {
                Debug.LogErrorFormat("[DeepLink - SetCollectionCharCommand::Run()] Character '{0}' not found ", _charName);
            }
        }
    }
}
