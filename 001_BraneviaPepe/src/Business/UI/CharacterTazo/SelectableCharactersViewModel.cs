/*
 * Shows the player's unlocked characters for selection. The list fetched on show is first sorted
 * by the bank's defenders list order. Each CharacterListSortOption message later re-sorts that
 * same cached list with the received option. OnHide removes the listener and clears the bound
 * list.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;
using System.Collections.Generic;

namespace Branevia.Pepe.Business.UI.CharacterTazo
{
	public class SelectableCharactersViewModel : ViewModel
	{
		public PropertyBinding<IEnumerable<CharacterDataInfo>> CharactersList;

		/// <summary>
		/// The unsorted source list kept from OnShow. Every re-sort starts from it, not from the
		/// last sorted result.
		/// </summary>
		private IEnumerable<CharacterDataInfo> _characters;

		public override void OnShow()
		{
			base.OnShow();

			_characters = ServiceFactory.Instance.Resolve<CharacterFacade>().GetUnlockedCharactersList();
			// The listener is added before the first sort. A sort message arriving later replaces
			// the initial order.
			MessageRouter.AddListener<CharacterListSortOption>(OnCharacterListSortOptionReceived);

			CharactersList.Value = ServiceFactory.Instance.Resolve<CharacterSelectionFacade>().Sort(ServiceFactory.Instance.Resolve<BankFacade>().DefendersListOrder, _characters);
		}

		public override void OnHide()
		{
			MessageRouter.RemoveListener<CharacterListSortOption>(OnCharacterListSortOptionReceived);
			// Clearing the binding drops the shown list until the next OnShow fetches it again.
			CharactersList.Value = null;

			base.OnHide();
		}

		private void OnCharacterListSortOptionReceived(CharacterListSortOption obj)
		{
			CharactersList.Value = ServiceFactory.Instance.Resolve<CharacterSelectionFacade>().Sort(obj.Option, _characters);
		}
	}
}
