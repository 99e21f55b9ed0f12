/*
 * Base for tiles that follow the selection service. The update handler is added before base.OnShow
 * and removed on hide, and each selection change calls UpdateState. OnHold opens the collection
 * summary for the tile's character.
 */
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.UI.Base;
using Frictionless;

namespace Branevia.Pepe.Business.UI.CharacterTazo
{
	public abstract class SelectionCharacterViewModel : CharacterTazoViewModel
	{
		public override void OnShow()
		{
			ServiceFactory.Instance.Resolve<CharacterSelectionService>().OnSelectionUpdate += OnSelectionCharactersUpdated;

			base.OnShow();
		}

		public override void OnHide()
		{
			ServiceFactory.Instance.Resolve<CharacterSelectionService>().OnSelectionUpdate -= OnSelectionCharactersUpdated;

			base.OnHide();
		}

		private void OnSelectionCharactersUpdated()
		{
			UpdateState();
		}

		public void OnHold()
		{
			// Needs loaded character data with a player item, so the character is selected before
			// the screen changes.
			ServiceFactory.Instance.Resolve<CollectionFacade>().SelectCharacter(_characterDataInfo.PlayerItem.ItemId);
			UIManager.Instance.ChangeState("COLLECTION_RESUME");
		}
	}
}
