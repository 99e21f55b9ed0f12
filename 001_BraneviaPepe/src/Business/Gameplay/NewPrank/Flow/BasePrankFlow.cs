/*
 * Base for a prank flow that maps each maestro state to a strategy and returns the flow events
 * that strategy yields for the state. Subclasses supply the map through LoadStrategies, which is
 * called on the first HandleCurrentState rather than in the constructor. A state without a
 * strategy logs an error and yields no events. SetInput records the chosen target and skill on the
 * shared PrankModel.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Events;
using Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Strategies;
using Branevia.Pepe.Business.Gameplay.NewPrank.Maestro;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Util;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow
{
	public abstract class BasePrankFlow : IPrankFlow
	{
		protected Dictionary<EPrankMaestroStates, BaseStateStrategy> _stateStrategies;

		private readonly PrankModel _prankModel;
		private bool _loadedStrategies;

		protected BasePrankFlow(Pepe.Business.Gameplay.NewPrank.Model.PrankModel prankModel)
		{
			_prankModel = prankModel;
			_stateStrategies = new Dictionary<EPrankMaestroStates, BaseStateStrategy>();
		}

		public PrankModel PrankModel
		{
			get { return _prankModel; }
		}

		public IEnumerable<BasePrankFlowEvent> HandleCurrentState(EPrankMaestroStates currentState)
		{
			if (!_loadedStrategies)
			{
				_loadedStrategies = true;
				_stateStrategies = LoadStrategies(_prankModel);
			}

			if (_stateStrategies.ContainsKey(currentState))
			{
				return _stateStrategies[currentState].HandleState();
			}

			DebugLog.Error("State '" + currentState + "' has no associated strategy!", ELogCategory.Prank);
			return new BasePrankFlowEvent[0];
		}

		public virtual void SetInput(PrankCharacter target, string skill)
		{
			_prankModel.SelectedTarget = target;
			// Skill ids match the turn owner's active skills ignoring case, and no match stores
			// null.
			_prankModel.SelectedSkill = _prankModel.TurnOwner.ActiveSkills.FirstOrDefault(s => string.Equals(skill, s.Id, System.StringComparison.OrdinalIgnoreCase));
		}

		public abstract void Dispose();
		protected abstract Dictionary<EPrankMaestroStates, BaseStateStrategy> LoadStrategies(PrankModel prankModel);
	}
}
