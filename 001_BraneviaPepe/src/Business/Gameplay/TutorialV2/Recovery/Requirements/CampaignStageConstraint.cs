/*
 * A recovery requirement that tests the state of a named campaign stage. IsSatisfied needs the
 * base constraint, the stage's game item as a GIStage, and an entry for it in
 * BattleModeFacade.Stages; if any is missing, the result is false. MeetRequirement then combines
 * the stage's enabled status, whether campaign energy covers the battle cost, the remaining
 * completions and the star count.
 */
using System;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Recovery.Requirements
{
    [Serializable]
    public class CampaignStageConstraint : BaseRequirementConstraint
    {
        public enum EStageValidation
        {
            Locked,
            AvailableAndUnfinished,
            Available,
            Unavailable
        }

        public string StageName;
        public EStageValidation Validation;

        public override void SetData(string data)
        {
            var constraint = Deserialize<CampaignStageConstraint>(data);
            if (constraint == null)
            {
                return;
            }

            StageName = constraint.StageName;
            Validation = constraint.Validation;
        }

        public override bool IsSatisfied()
        {
            if (!base.IsSatisfied())
            {
                return false;
            }

            var stageGameItem = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemByName(StageName, GameItemType.Unknown) as GIStage;
            if (stageGameItem == null)
            {
                return false;
            }

            var inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
            // For example, 5 energy against a battle cost of 6 gives no energy, while 6 against 6
            // is enough.
            var hasEnergy = inventoryFacade.Token.CampaignEnergy >= stageGameItem.BattleCost;

            var battleModeFacade = ServiceFactory.Instance.Resolve<BattleModeFacade>();
            var stages = battleModeFacade.Stages;

            if (stages.TryGetValue(stageGameItem.Id, out var stageInfo))
            {
                return MeetRequirement(stageInfo, hasEnergy);
            }

            return false;
        }

        private bool MeetRequirement(Branevia.Pepe.Business.Gameplay.Inventory.Campaign.StageInfo stage, bool hasEnergy)
        {
            switch (Validation)
            {
                case EStageValidation.Locked:
                    return !stage.Status.Enabled;
                case EStageValidation.Unavailable:
                    // Unavailable means the stage is enabled but blocked, either by lack of energy
                    // or because no completions are left in the period.
                    return stage.Status.Enabled && (!hasEnergy || stage.RemainingCompletionsInPeriod == 0);
                case EStageValidation.AvailableAndUnfinished:
                    // This is the playable case with zero maximum stars, meaning the stage has
                    // never earned a star.
                    return stage.Status.Enabled && hasEnergy && stage.RemainingCompletionsInPeriod > 0 && stage.MaximumStarCount == 0;
                default:
                    // Reached for Available. A stage that satisfies AvailableAndUnfinished also
                    // satisfies this.
                    return stage.Status.Enabled && hasEnergy && stage.RemainingCompletionsInPeriod > 0;
            }
        }
    }
}
