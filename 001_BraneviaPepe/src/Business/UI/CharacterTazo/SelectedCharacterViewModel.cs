/*
 * One slot of the current selection, chosen by SelectedIndex within the service's slot array. On
 * each update it reads that slot, looks up the character's data by item id and loads it into the
 * tile. It then switches to a deselectable state when filled or an empty state otherwise. Deselect
 * removes the character from the service and clears the tile.
 */
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.UI.Buttons.Decorators;
using Branevia.Pepe.Common.FSM;
using Branevia.Pepe.Common.FSM.Decorators;
using Frictionless;

namespace Branevia.Pepe.Business.UI.CharacterTazo
{
	public class SelectedCharacterViewModel : SelectionCharacterViewModel
	{
		private IState _emptyState;
		private IState _deselectableState;

		/// <summary>
		/// Position in the selection array. An index at or past the array length shows as empty.
		/// </summary>
		public int SelectedIndex;

		public PropertyBinding<bool> IsAssigned;

		protected override void InitializeStates()
		{
			BindingStateDecorator<bool> selectableDecorator = new BindingStateDecorator<bool>(IsAssigned, true, false, _visibleState);
			_emptyState = new BindingStateDecorator<bool>(IsAssigned, false, true, _visibleState);

			_deselectableState = new ActionButtonStateDecorator(Deselect, selectableDecorator);

			base.InitializeStates();
		}

		private void Deselect()
		{
			ServiceFactory.Instance.Resolve<CharacterSelectionService>().RemoveCharacterFromSelection(_characterDataInfo.PlayerItem);
			// Clears the tile's bindings directly after removing the character from the service.
			SetData(null);
		}

		protected override void UpdateState()
		{
			PlayerItemCharacter[] selection = ServiceFactory.Instance.Resolve<CharacterSelectionService>().GetSelection();

			CharacterDataInfo data = null;

			// Guards against a missing slot array and an index past maxSelected. For example, with
			// 3 slots, index 3 stays empty.
			if (selection != null && selection.Length > SelectedIndex)
			{
				PlayerItemCharacter character = selection[SelectedIndex];

				if (character != null)
				{
					// The slot holds the player item, so the display data is resolved through its
					// ItemId.
					data = ServiceFactory.Instance.Resolve<CharacterFacade>().GetCharacterByGameItemId(character.ItemId);
				}
			}

			SetData(data);

			// Chosen after SetData, so the state matches the data just loaded.
			ChangeStateTo(data != null ? _deselectableState : _emptyState);

			base.UpdateState();
		}
	}
}
