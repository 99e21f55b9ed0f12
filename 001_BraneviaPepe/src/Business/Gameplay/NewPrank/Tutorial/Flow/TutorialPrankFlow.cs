/*
 * Runs a tutorial battle on the shared flow base. Effects go through a tutorial effect manager,
 * and player input is overridden by scripted turns. The constructor wires the passive manager and
 * skill handler to this model and effect manager, and Dispose clears them again. SetInput checks
 * the tutorial info for the current turn owner first.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Tutorial.Flow
{
    using System.Collections.Generic;
    using System.Linq;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Flow;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Strategies;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Maestro;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Tutorial.Skills;

    public class TutorialPrankFlow : BasePrankFlow
    {
        /// <summary>
        /// Source of scripted turns; null after Dispose.
        /// </summary>
        private TutorialBattleInfo _tutorialInfo;
        /// <summary>
        /// Shared with the skill handler and the turn start and turn end strategies.
        /// </summary>
        private TutorialEffectManager _effectManager;

        public TutorialPrankFlow(PrankModel prankModel, TutorialBattleInfo tutorialInfo)
            : base(prankModel)
        {
            _tutorialInfo = tutorialInfo;
            // Created before SkillHandler.Initialize, which receives it.
            _effectManager = new TutorialEffectManager(prankModel, tutorialInfo);
            
            PassiveManager.Initialize(prankModel);
            PassiveManager.Initialize(prankModel);
            SkillHandler.Initialize(prankModel, _effectManager);
        }

        /// <summary>
        /// Clears the managers and drops both references, so the flow cannot be reused afterwards.
        /// </summary>
        public override void Dispose()
        {
            PassiveManager.Clear();
            PassiveManager.Clear();
            SkillHandler.Clear();
            
            _effectManager.Clear();
            _effectManager = null;
            _tutorialInfo = null;
        }

        /// <summary>
        /// Maps each state to its strategy. Only turn start and turn end receive the tutorial
        /// effect manager.
        /// </summary>
        protected override Dictionary<EPrankMaestroStates, BaseStateStrategy> LoadStrategies(PrankModel prankModel)
        {
            return new Dictionary<EPrankMaestroStates, BaseStateStrategy>
            {
                {EPrankMaestroStates.BattleEnd, new BattleEndStrategy(prankModel)},
                {EPrankMaestroStates.BattleStart, new BattleStartStrategy(prankModel)},
                {EPrankMaestroStates.Prank, new PrankStrategy(prankModel)},
                {EPrankMaestroStates.Tick, new TickStrategy(prankModel)},
                {EPrankMaestroStates.TurnEnd, new TurnEndStrategy(prankModel, _effectManager)},
                {EPrankMaestroStates.TurnStart, new TurnStartStrategy(prankModel, _effectManager)},
                {EPrankMaestroStates.WaitForInput, new WaitForInputStrategy(prankModel)},
            };
        }
        
        /// <summary>
        /// Without scripted info the base input handling runs unchanged.
        /// </summary>
        public override void SetInput(PrankCharacter target, string skill)
        {
            var turnInfo = _tutorialInfo.GetTurnInfo(PrankModel.TurnOwner);
            
            if (turnInfo == null)
            {
                base.SetInput(target, skill);
                return;
            }
            
            // A scripted target wins unless it is null or already knocked out; then the player's
            // pick is used.
            PrankModel.SelectedTarget = turnInfo.Target != null && !turnInfo.Target.IsKnockedOut ? 
                turnInfo.Target : target;
            
            // With no scripted skill, the id is matched case-insensitively among the owner's
            // active skills. The result is null if nothing matches.
            PrankModel.SelectedSkill = turnInfo.Skill ?? PrankModel.TurnOwner.ActiveSkills
                .FirstOrDefault(s => string.Equals(skill, s.Id, System.StringComparison.OrdinalIgnoreCase));
        }
    }
}
