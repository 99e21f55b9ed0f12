/*
 * Raises a RewardScreenBackgroundClickMessage through the message router each time
 * HandleBackgroundClick is called.
 */
using Branevia.Pepe.Common.MVVM;

namespace Branevia.Pepe.Business.UI.Rewards
{
    public class RewardScreenBackgroundBlocker : ViewModel
    {
        private readonly RewardScreenBackgroundClickMessage _message;

        public RewardScreenBackgroundBlocker()
            : base()
        {
            // Created once, so every click raises the same instance.
            _message = new RewardScreenBackgroundClickMessage();
        }

        public void HandleBackgroundClick()
        {
            Branevia.Messaging.MessageRouter.RaiseMessage(_message);
        }
    }
}
