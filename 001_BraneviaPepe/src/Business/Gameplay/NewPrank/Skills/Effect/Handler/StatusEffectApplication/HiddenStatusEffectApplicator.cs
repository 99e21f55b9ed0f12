namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Handler.StatusEffectApplication
{
    /// <summary>
    /// Provides a mechanism to handle a hidden status.
    /// </summary>
    public class HiddenStatusEffectApplicator : TagModifierStatusEffectApplicator
    {
        /// <summary>
        /// Hidden status adds no behaviour of its own beyond the inherited tag handling.
        /// </summary>
        public HiddenStatusEffectApplicator()
        {
        }
    }
}
