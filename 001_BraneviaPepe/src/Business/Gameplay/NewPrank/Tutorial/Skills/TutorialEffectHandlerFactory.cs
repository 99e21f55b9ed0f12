/*
 * Chooses the tutorial damage handler for damage effects and the empty handler for everything
 * else.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Tutorial.Skills
{
    using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Handler;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model;

    public class TutorialEffectHandlerFactory : IEffectHandlerFactory
    {
        private readonly TutorialBattleInfo _tutorialInfo;

        public TutorialEffectHandlerFactory(TutorialBattleInfo tutorialInfo)
        {
            _tutorialInfo = tutorialInfo;
        }

        public BaseEffectHandler GetEffectHandler(IEffect effect, PrankCharacter effectOwner, PrankModel prankModel)
        {
            // An exact type match, so subclasses of DealDamageEffect get the empty handler.
            var effectType = effect.GetType();

            if (effectType == typeof(DealDamageEffect))
            {
                return new TutorialDealDamageEffectHandler((DealDamageEffect) effect, effectOwner, prankModel, _tutorialInfo);
            }
           
            // Other effects yield no outcomes in the tutorial.
            return new EmptyEffectHandler(effect, effectOwner, prankModel);
        }
    }
}
