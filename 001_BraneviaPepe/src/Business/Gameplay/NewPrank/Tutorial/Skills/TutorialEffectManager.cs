/*
 * Effect manager for the tutorial. It swaps in the tutorial handler factory and treats every
 * effect as a hit.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Tutorial.Skills
{
    using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;

    public class TutorialEffectManager : EffectManager
    {
        public TutorialEffectManager(PrankModel prankModel, TutorialBattleInfo tutorialInfo)
            : base(prankModel)
        {
            _prankModel = prankModel;
            // Overrides the factory set by the base so that damage uses the scripted power.
            _effectHandlerFactory = new TutorialEffectHandlerFactory(tutorialInfo);
        }

        /// <summary>
        /// No hit roll is made.
        /// </summary>
        protected override bool CheckEffectHit(IEffect effect, PrankCharacter effectOwner)
        {
            return true;
        }
    }
}
