/*
 * Concrete battle flow that links each maestro state to its strategy and sets up the skill
 * machinery for one prank model. The constructor creates an effect manager and initializes
 * PassiveManager and SkillHandler with the same model. Dispose clears all three. The turn start
 * and turn end strategies receive that same effect manager, so the effects that skills apply are
 * the same ones notified when turns start and end.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Strategies;
using Branevia.Pepe.Business.Gameplay.NewPrank.Maestro;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow
{
    public class PrankFlow : BasePrankFlow
    {
        private IEffectManager _effectManager;

        #region Constructor.Destructor

        public PrankFlow(PrankModel prankModel) : base(prankModel)
        {
            _effectManager = new EffectManager(prankModel);
            PassiveManager.Initialize(prankModel);
            SkillHandler.Initialize(prankModel, _effectManager);
        }

        public override void Dispose()
        {
            PassiveManager.Clear();
            SkillHandler.Clear();
            _effectManager.Clear();
            _effectManager = null;
        }

        #endregion

        #region Virtual.Overrides

        /// <summary>
        /// Each state maps to exactly one strategy. Only TurnEnd and TurnStart also get the effect
        /// manager; the others work from the model alone.
        /// </summary>
        protected override Dictionary<EPrankMaestroStates, BaseStateStrategy> LoadStrategies(PrankModel prankModel)
        {
            return new Dictionary<EPrankMaestroStates, BaseStateStrategy>
            {
                { EPrankMaestroStates.BattleEnd, new BattleEndStrategy(prankModel) },
                { EPrankMaestroStates.BattleStart, new BattleStartStrategy(prankModel) },
                { EPrankMaestroStates.Prank, new PrankStrategy(prankModel) },
                { EPrankMaestroStates.Tick, new TickStrategy(prankModel) },
                { EPrankMaestroStates.TurnEnd, new TurnEndStrategy(prankModel, _effectManager) },
                { EPrankMaestroStates.TurnStart, new TurnStartStrategy(prankModel, _effectManager) },
                { EPrankMaestroStates.WaitForInput, new WaitForInputStrategy(prankModel) }
            };
        }

        #endregion
    }
}
