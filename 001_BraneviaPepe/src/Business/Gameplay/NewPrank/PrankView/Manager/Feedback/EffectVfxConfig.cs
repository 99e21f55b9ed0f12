/*
 * Pairs a battle effect type with its feedback assets; the feedback manager keys its clip map by
 * the enum member's name, so renaming a member changes the lookup key.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback
{
    [System.Serializable]
    public class EffectVfxConfig
    {
        public FeedbackType EffectType;
        public FeedbackAssetHolder FeedbackAssets;

        public enum FeedbackType
        {
            ChangeTurnMeterDown,
            ChangeTurnMeterUp,
            DamageFromDot,
            ConvertStatusEffect,            
            DecreaseCooldown,
            HealEffect,
            RemoveStatusEffect,
            StealStatusEffect,
        }
    }
}
