/*
 * Gathers what a prop needs to be shown for a given character. The prop asset and the character
 * asset are both requested, and once both have arrived the prop's prefab and its clips per
 * animation state go to the caller as PropData. Clips start from the prop's own animation states.
 * They are then replaced, state by state, from one of the character's prop animation overrides.
 * That override is chosen by an explicit override id, by the prop asset's name, or by a character
 * prop swap that maps onto this prop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.NewPrank.AnimationToolNew.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Data;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.ToolImplLoader;
using Branevia.Pepe.Business.Gameplay.Prank.Setup;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Props
{
    public class PropLoader
    {
        readonly ToolDataLoader _toolDataLoader;

        public PropLoader(ToolDataLoader toolDataLoader)
        {
            _toolDataLoader = toolDataLoader;
        }

        public void LoadProp(string characterName, string propId, string overridePropId, Action<PropData> callback)
        {
            // Both lambdas below capture these locals, so whichever callback runs second sees the
            // value the first stored through its out parameter and completes the load; this holds
            // in either order, whether the callbacks fire at once or later.
            PropImplNew propInfo = null;
            CharacterImpl characterInfo = null;

            var loadData = new PropLoadData
            {
                PropId = propId,
                OverridePropId = overridePropId,
                Callback = callback
            };
            _toolDataLoader.LoadProp(propId, prop => OnPropLoaded(prop, out propInfo, characterInfo, loadData));
            _toolDataLoader.LoadCharacterImpl(characterName, character => OnCharacterLoaded(character, out characterInfo, propInfo, loadData));
        }

        void OnPropLoaded(PropImplNew loadedProp, out PropImplNew propRef, CharacterImpl characterImpl, PropLoadData loadData)
        {
            propRef = loadedProp;

            // Character not here yet; OnCharacterLoaded finishes the load when it arrives.
            if (characterImpl == null) { return; }

            OnDependenciesLoaded(characterImpl, propRef, loadData);
        }

        void OnCharacterLoaded(CharacterImpl loadedCharacter, out CharacterImpl characterRef, PropImplNew propImpl, PropLoadData loadData)
        {
            characterRef = loadedCharacter;

            if (propImpl == null) { return; }

            OnDependenciesLoaded(characterRef, propImpl, loadData);
        }

        void OnDependenciesLoaded(CharacterImpl characterImpl, PropImplNew propImpl, PropLoadData loadData)
        {
            var propAnimations = GetPropAnimations(characterImpl, propImpl, loadData.OverridePropId);
            // Reached only after both assets are present, so the caller receives at most one
            // PropData per request.
            loadData.Callback(new PropData(loadData.PropId, propImpl.Prefab.transform, propAnimations));
        }

        Dictionary<string, IList<AnimationClip>> GetPropAnimations(CharacterImpl character, PropImplNew propImpl, string overridePropId)
        {
            // Keys ignore case, so an override state "idle" replaces a prop state "Idle".
            var propAnimations = new Dictionary<string, IList<AnimationClip>>(StringComparer.OrdinalIgnoreCase);

            //Add the property animations of the prop
            for (var i = 0; i < propImpl.AnimationStates.Count; i++)
            {
                var animState = propImpl.AnimationStates[i];
                // A later animation state with the same name replaces an earlier one.
                propAnimations[animState.State] = new[] { animState.Clip };
            }

            //Override prop ID has precedence for animation overriding -> No need of prop ID
            var animOverridePropId = GetOverrideAnimationId(character, propImpl, overridePropId);
            if (string.IsNullOrEmpty(animOverridePropId)) { return propAnimations; }

            //Get the prop override
            var propOverrides = character.PropAnimationOverrides;
            // First cannot fail here, because GetOverrideAnimationId returns an id only when an
            // override entry for it exists.
            var animOverrides = propOverrides.First(i => i.PropId == animOverridePropId);

            //Clear the overridden animations and get the new ones
            var overEntryCount = animOverrides.States.Count;
            for (var i = 0; i < overEntryCount; i++)
            {
                var stateOverride = animOverrides.States[i];
                // States the override does not mention keep the prop's own clip; the override only
                // adds or replaces entries.
                propAnimations[stateOverride.StateId] = new List<AnimationClip> { stateOverride.Clip };
            }

            return propAnimations;
        }

        /// <summary>
        /// Picks which character prop override applies. The explicit overridePropId wins if the
        /// character has overrides for it, then the prop asset's own name, then the original id of
        /// a character prop swap whose NewPropId is this prop's name. Returns null when none of
        /// these has overrides. Example: with a swap hat→cap and overrides only for "hat", loading
        /// prop "cap" returns "hat". These id comparisons are case-sensitive, unlike the state
        /// keys.
        /// </summary>
        static string GetOverrideAnimationId(CharacterImpl character, PropImplNew propImpl, string overridePropId)
        {
            var propOverrides = character.PropAnimationOverrides;

            var animOverridePropId = "";

            if (!string.IsNullOrEmpty(overridePropId) && propOverrides.Any(i => i.PropId == overridePropId))
            {
                return overridePropId;
            }

            if (propOverrides.Exists(i => i.PropId == propImpl.name))
            {
                animOverridePropId = propImpl.name;
            }
            else
            {
                var propOverride = character.PropOverride.Find(prop => prop.NewPropId == propImpl.name);
                if (propOverride != null && propOverrides.Exists(i => i.PropId == propOverride.PropId))
                {
                    animOverridePropId = propOverride.PropId;
                }
            }

            //There is no animation override
            if (string.IsNullOrEmpty(animOverridePropId)) { return null; }

            return animOverridePropId;
        }

        /// <summary>
        /// Carries the request arguments through the two load callbacks.
        /// </summary>
        struct PropLoadData
        {
            public string PropId;
            public string OverridePropId;
            public Action<PropData> Callback;
        }
    }
}
