/*
 * Serializable pairing of one status effect type with the feedback asset holder used for that
 * status.
 */
using Branevia.Pepe.Battle.Skills.Enumeration;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback
{
    [System.Serializable]
    public class StatusVfxConfig
    {
        #region Serialized Fields

        public EStatusEffectType StatusEffectType;

        public FeedbackAssetHolder FeedbackAssets;

        #endregion Serialized Fields
    }
}
