// Stand-in for the game's server: the player's tutorial steps, started and completed.
using Pepe.Client.Services.Service.Tutorial;
using Pepe.Client.Services.Transport.Data.Game.Item.Tutorial;
using Pepe.Client.Services.Transport.Data.Player.Item.Tutorial;
using Pepe.Client.Services.Transport.error;
using Pepe.Client.Services.Transport.Tutorial;

namespace GameServer
{
    public static class Tutorial
    {
        public static void Register(Server server)
        {
            // Starting marks the step started at the server time; completing marks it completed and gives its reward.
            server.Handle<StartStep>(call =>
            {
                TPlayerTutorialStep step = Step(call, call.Get<TStartStepRequest>().PlayerTutorialStepIdentifier);
                step.Started = true;
                step.BeginTime = server.State.Now();
                return null;
            });
            server.Handle<CompleteStep>(call =>
            {
                TPlayerTutorialStep step = Step(call, call.Get<TCompleteStepRequest>().PlayerTutorialStepIdentifier);
                if (step.Completed) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "tutorial step " + step.ItemId + " is already completed");
                step.Started = step.Completed = true;
                step.EndTimes.Add(server.State.Now());
                return new TCompleteStepResponse { ItemDrops = Models.GiveReward(call, Models.GameItem<TTutorialStep>(server.Content, step.ItemId).RewardReference) };
            });
        }

        /// <summary>The call's player's tutorial step with the player item id, sent back changed.</summary>
        private static TPlayerTutorialStep Step(Call call, string playerStepId)
        {
            var step = Models.PlayerItem(call.Player, playerStepId) as TPlayerTutorialStep;
            if (step == null) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no tutorial step " + playerStepId);
            call.Changed(step);
            return step;
        }
    }
}
