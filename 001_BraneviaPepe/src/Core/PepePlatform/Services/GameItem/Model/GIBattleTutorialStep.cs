/*
 * Builds a battle tutorial step from transport data. The shared step fields go to the base
 * constructor, and then the JSON metadata is decoded and the parallel defender lists are expanded
 * into DefenderData records.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Pepe.Client.Services.Transport.Data.Game.Item.Tutorial;
using LitJson;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    public class GIBattleTutorialStep : GITutorialStep
    {
        public GIBattleTutorialStep(TBattleTutorialStep tutorialStepData)
            : base(tutorialStepData.Id, tutorialStepData.Name, tutorialStepData.RequiredPlayerLevel, null,
                new TutorialStepCtorData
                {
                    Key = tutorialStepData.Key,
                    Label = tutorialStepData.Label,
                    RewardReference = tutorialStepData.RewardReference,
                    Dependencies = tutorialStepData.Dependencies,
                    Description = tutorialStepData.Description
                })
        {

            // A null Metadata string yields a default TutorialBattleStepData instead of a LitJson
            // parse, so StepData is never null.
            StepData = tutorialStepData.Metadata != null
                ? JsonMapper.ToObject<TutorialBattleStepData>(tutorialStepData.Metadata)
                : new TutorialBattleStepData();

            BankId = tutorialStepData.BankId;
            CrateId = tutorialStepData.CrateId;

            Defenders = new List<DefenderData>();
            // Defenders, DefendersLevel and DefendersQuality are read by the same index, so the
            // level and quality lists must be at least as long as Defenders; evolution is always
            // set to 1 here.
            for (var i = 0; i < tutorialStepData.Defenders.Count; i++)
            {
                Defenders.Add(new DefenderData
                {
                    Id = tutorialStepData.Defenders[i],
                    Evolution = 1,
                    Level = tutorialStepData.DefendersLevel[i],
                    Quality = tutorialStepData.DefendersQuality[i]
                });
            }
        }
        
        public TutorialBattleStepData StepData { get; private set; }

        public string BankId { get; private set; }
        public string CrateId { get; private set; }
        
        public List<DefenderData> Defenders { get; private set; }
        
        public class DefenderData
        {
            public string Id;
            public int Evolution;
            public int Level;
            public int Quality;
        }
    }
}
