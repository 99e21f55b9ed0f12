/*
 * Limits the player's input in a tutorial battle to the skill and target scripted for the current
 * turn. WaitForInput raises TutorialWaitSelection, runs the base flow, then loads the required
 * skill and target from TutorialBattleInfo. The overridden selection handlers drop any choice that
 * does not match. For an accepted choice they raise a tutorial message before passing it to the
 * base handler.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.InputHandler;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager;
using Branevia.Pepe.Business.Gameplay.NewPrank.Tutorial.Messages;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Tutorial.View
{
    public class TutorialInputHandler : PepeInputHandler
    {
        /// <summary>
        /// Null means any defender is accepted; set by WaitForInput.
        /// </summary>
        private PrankCharacter _requiredTarget;
        /// <summary>
        /// Null means any skill is accepted; set by WaitForInput.
        /// </summary>
        private PrankActiveSkill _requiredSkill;

        private readonly TutorialBattleInfo _battleInfo;

        public TutorialInputHandler(IPrankViewManager prankViewManager, TutorialBattleInfo battleInfo) : base(prankViewManager)
        {
            _battleInfo = battleInfo;
        }

        private bool CheckDefender(string defenderUniqueId)
        {
            return _requiredTarget == null || defenderUniqueId == _requiredTarget.UniqueId;
        }

        private bool CheckSkill(string skillId)
        {
            return _requiredSkill == null || _requiredSkill.Id == skillId;
        }

        protected override void SetDefender(OnSelectedCharacter obj)
        {
            if (!CheckDefender(obj.CharacterId))
            {
                return;
            }

            MessageRouter.RaiseMessage(new TutorialTargetSelected());
            
            base.SetDefender(obj);
        }

        protected override void SetPrankSkill(OnSelectedSkill obj)
        {
            var defender = GetSelectedDefender();

            // A skill is only accepted after a defender is selected, and that defender must still
            // match the required target.
            if (!CheckSkill(obj.SkillId) || defender == null || !CheckDefender(defender.UniqueId))
            {
                return;
            }

            MessageRouter.RaiseMessage(new TutorialSkillSelected());
            base.SetPrankSkill(obj);
        }

        protected override void SetAutoBattle(OnSpeedButtonClick obj)
        {
            // no op
        }

        public override void WaitForInput(PrankModel prankModel, PrankCharacter attacker, IEnumerable<PrankCharacter> defenders)
        {
            MessageRouter.RaiseMessage(new TutorialWaitSelection());
            base.WaitForInput(prankModel, attacker, defenders);

            // Reads the attacker's current turn without advancing it.
            var turnInfo = _battleInfo.GetTurnInfo(attacker);
            if (turnInfo == null)
            {
                // When there is no turn info, the requirements from the previous call stay in
                // place.
                return;
            }

            _requiredTarget = turnInfo.Target;
            _requiredSkill = turnInfo.Skill;
        }
    }
}
