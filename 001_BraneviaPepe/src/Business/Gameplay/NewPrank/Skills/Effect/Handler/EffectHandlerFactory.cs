/*
 * Maps an effect to its handler by comparing the effect's exact runtime type with each of nine
 * supported effect types, then builds the matching handler with the same owner and prank model. A
 * subclass of a supported type doesn't match, because typeof equality is not an is check. Any
 * effect that doesn't match logs an error under the Prank category and gets an EmptyEffectHandler,
 * so callers receive a handler instead of null.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model;
using Branevia.Util;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Handler {
    public class EffectHandlerFactory : IEffectHandlerFactory {

           public BaseEffectHandler GetEffectHandler(IEffect effect, PrankCharacter effectOwner, PrankModel prankModel) {
               // Because each test is exact equality, the order of the branches doesn't change
               // which handler is chosen.
               var effectType = effect.GetType();

               if (typeof(DealDamageEffect) == effectType) {
                   return new DealDamageEffectHandler((DealDamageEffect) effect, effectOwner, prankModel);
               } else if (typeof(HealBasedOnTargetEffect) == effectType) {
                   return new HealBasedOnTargetEffectHandler((HealBasedOnTargetEffect) effect, effectOwner, prankModel);
               } else if (typeof(HealBasedOnCasterEffect) == effectType) {
                   return new HealBasedOnCasterEffectHandler((HealBasedOnCasterEffect) effect, effectOwner, prankModel);
               } else if(typeof(ChangeStatPercentEffect) == effectType) {
                   return new ChangeStatPercentEffectHandler((ChangeStatPercentEffect) effect, effectOwner, prankModel);
               } else if(typeof(ChangeStatFlatEffect) == effectType) {
                   return new ChangeStatFlatEffectHandler((ChangeStatFlatEffect) effect, effectOwner, prankModel);
               } else if(typeof(ApplyStatusEffect) == effectType) {
                   return new ApplyStatusEffectHandler((ApplyStatusEffect) effect, effectOwner, prankModel);
               } else if(typeof(ChangeTurnMeterEffect) == effectType) {
                   return new ChangeTurnMeterEffectHandler((ChangeTurnMeterEffect) effect, effectOwner, prankModel);
               } else if (typeof(GrantSkillEffect) == effectType) {
                   return new GrantSkillEffectHandler((GrantSkillEffect)effect, effectOwner, prankModel);
               } else if(typeof(UseSkillEffect) == effectType) {
                   return new UseSkillEffectHandler((UseSkillEffect) effect, effectOwner, prankModel);
               }

               // The log message names the effect's runtime type through the {0} placeholder.
               DebugLog.ErrorFormat(ELogCategory.Prank, "[EffectHandlerFactory::GetEffectHandler]" +
                                                        "Effect type handler for \"{0}\" is not yet implemented.",
                   effect.GetType());
               return new EmptyEffectHandler(effect, effectOwner, prankModel);
           }
    }
}
