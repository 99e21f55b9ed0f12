/*
 * Holds the bank id, crate id, defenders and step data for one tutorial battle step. All four are
 * set only by the constructor, which stores the given defender list and step data as references.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Battle
{
    public class TutorialBattleInfo
    {
        public string BankId { get; private set; }
        public string CrateId { get; private set; }
        public List<GIBattleTutorialStep.DefenderData> Defenders { get; private set; }
        public TutorialBattleStepData TutorialBattleStepData { get; private set; }

        public TutorialBattleInfo(string bankId, string crateId, List<GIBattleTutorialStep.DefenderData> defenders, TutorialBattleStepData tutorialBattleStepData)
        {
            BankId = bankId;
            CrateId = crateId;
            Defenders = defenders;
            TutorialBattleStepData = tutorialBattleStepData;
        }
    }
}
