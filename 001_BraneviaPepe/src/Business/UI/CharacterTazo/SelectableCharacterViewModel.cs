/*
 * A tile in the list of candidate characters. On each selection update it asks the service whether
 * its character can still be picked. It then switches to a state that binds IsSelectable to true
 * and runs Select on activation, or to one that binds it to false and has no action.
 */
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.UI.Buttons.Decorators;
using Branevia.Pepe.Common.FSM;
using Branevia.Pepe.Common.FSM.Decorators;
using Frictionless;

namespace Branevia.Pepe.Business.UI.CharacterTazo
{
	public class SelectableCharacterViewModel : SelectionCharacterViewModel
	{
		public PropertyBinding<bool> IsSelectable;

		private IState _selectableState;
		private IState _notSelectableState;

		protected override void InitializeStates()
		{
			BindingStateDecorator<bool> selectableDecorator = new BindingStateDecorator<bool>(IsSelectable, true, false, _visibleState);
			// Only the selectable state is wrapped with the button action, so tapping a
			// non-selectable tile adds nothing.
			_selectableState = new ActionButtonStateDecorator(Select, selectableDecorator);

			_notSelectableState = new BindingStateDecorator<bool>(IsSelectable, false, true, _visibleState);

			base.InitializeStates();
		}

		private void Select()
		{
			// The service puts the character in the first empty slot and raises its update. Every
			// subscribed tile, this one included, then re-runs UpdateState.
			ServiceFactory.Instance.Resolve<CharacterSelectionService>().AddCharacterToSelection(_characterDataInfo.PlayerItem);
		}

		protected override void UpdateState()
		{
			var isSelectable = ServiceFactory.Instance.Resolve<CharacterSelectionService>().IsCharacterSelectable(_characterDataInfo.PlayerItem);

			// The check covers three cases: the character is a candidate, is not already chosen,
			// and a free slot remains.
			ChangeStateTo(isSelectable ? _selectableState : _notSelectableState);

			base.UpdateState();
		}
	}
}
