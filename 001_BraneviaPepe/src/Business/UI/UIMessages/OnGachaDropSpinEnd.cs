/*
 * Value-type message wrapping a WedgeDropFeedbackConfig as its Reward.
 */
using Branevia.Pepe.Business.Gameplay.Gacha;

namespace Branevia.Pepe.Business.UI.UIMessages
{


    public struct OnGachaDropSpinEnd{
        public WedgeDropFeedbackConfig Reward { get; set; }
    }
}
