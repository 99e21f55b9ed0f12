/*
 * Queues an end-of-battle interstitial to show once the UI is at the home screen. Execute maps
 * battle type and outcome to one of four triggers, fires it, then asks the queue to run its next
 * command.
 */
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands;
using Branevia.Pepe.Core.PepePlatform.Services.Queue.Constraints;
using Frictionless;

namespace Branevia.Pepe.Core.PepePlatform.Services.Queue
{
    public class PostBattleInterstitialQueueCommand : BaseQueueCommand
    {
        private readonly BattleType _battleType;
        private readonly bool _victory;

        public PostBattleInterstitialQueueCommand(BattleType battleType, bool victory)
        :base(EQueuePriority.PostBattleInterstitial, false)
        {
            _battleType = battleType;
            _victory = victory;
            AddConstraint(new AtHomeScreenStateConstraint());
        }

        public override void Execute()
        {
            LeanplumInterstitial.LeanplumInterstitialTrigger trigger;
            // Campaign maps to the PvE triggers; every other battle type takes the PvP branch.
            if (_battleType == BattleType.Campaign)
            {
                trigger = _victory
                    ? LeanplumInterstitial.LeanplumInterstitialTrigger.PveBattleWon
                    : LeanplumInterstitial.LeanplumInterstitialTrigger.PveBattleLost;
            }
            else
            {
                trigger = _victory
                    ? LeanplumInterstitial.LeanplumInterstitialTrigger.PvpBattleWon
                    : LeanplumInterstitial.LeanplumInterstitialTrigger.PvpBattleLost;
            }

            LeanplumInterstitial.Trigger(trigger, null);

            // This command calls no ChangeState itself, so the queue is re-checked directly rather
            // than waiting for a state-change event. The queue has already removed this command
            // before Execute.
            ServiceFactory.Instance.Resolve<QueueService>().TryExecute();
        }
    }
}
