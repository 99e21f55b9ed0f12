/*
 * Keeps a character's list of active effects and drives their lifecycle. Add and Convert append an
 * effect and then fire Apply or Convert on it. Remove fires Remove only when the effect was
 * actually in the list. Broadcast events and ticks walk the list from the back, so an effect can
 * remove itself during the walk without any earlier entry being skipped. Toggle ticks go only to
 * effects whose originating skill is the very instance toggled.
 */
using System.Collections.Generic;
using Branevia.Pepe.Battle.Model.ActiveEffects;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Effect;

namespace Branevia.Pepe.Battle.Model
{
    public class PrankCharacterActiveEffects
    {
        private readonly List<IActiveEffect> _activeEffects;

        public PrankCharacterActiveEffects()
        {
            _activeEffects = new List<IActiveEffect>();
        }

        public IActiveEffect this[int index] { get { return _activeEffects[index]; } }
        public int Count { get { return _activeEffects.Count; } }

        public void Add(PrankContext context, IActiveEffect activeEffect)
        {
            _activeEffects.Add(activeEffect);
            activeEffect.HandleEvent(context, EActiveEffectEvent.Apply);
        }

        public void Remove(PrankContext context, IActiveEffect activeEffect)
        {
            // Removing an effect that is already gone does nothing, so its Remove handler can't
            // run twice.
            if (_activeEffects.Remove(activeEffect))
            {
                activeEffect.HandleEvent(context, EActiveEffectEvent.Remove);
            }
        }

        public void Convert(PrankContext context, IActiveEffect activeEffect)
        {
            _activeEffects.Add(activeEffect);
            activeEffect.HandleEvent(context, EActiveEffectEvent.Convert);
        }

        public void HandleEvent(PrankContext context, EActiveEffectEvent effectEvent)
        {
            // Walking backwards means a removal at index i shifts only entries already visited.
            // Effects appended during the loop are not reached in this pass.
            for (int i = _activeEffects.Count - 1; i >= 0; i--)
            {
                _activeEffects[i].HandleEvent(context, effectEvent);
            }
        }

        public void HandleTick(PrankContext context, EDurationTickEvent tickEvent)
        {
            for (int i = _activeEffects.Count - 1; i >= 0; i--)
            {
                _activeEffects[i].HandleTick(context, tickEvent);
            }
        }

        /// <summary>
        /// A null skill is ignored. Matching uses reference identity, so only effects spawned by
        /// this exact skill instance receive the Toggle tick, not effects from another character's
        /// copy of the same skill.
        /// </summary>
        public void HandleToggle(PrankContext context, PrankPassiveToggleSkill toggleSkill)
        {
            if (toggleSkill == null)
            {
                return;
            }
            
            for (int i = _activeEffects.Count - 1; i >= 0; i--)
            {
                if (ReferenceEquals(_activeEffects[i].OriginatingSkill, toggleSkill))
                {
                    _activeEffects[i].HandleTick(context, EDurationTickEvent.Toggle);
                }
            }
        }
    }
}
