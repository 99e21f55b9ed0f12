/*
 * Builds a character's scene model and its tool data in parallel and hands both to the caller as
 * one CharacterData. Two asynchronous requests start together. Whichever finishes second sees the
 * other's result in a shared captured variable and runs the final assembly. A pending-load counter
 * drives IsBusy, which raises OnBusyStateChanged only when the value actually flips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Data;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.ToolImplLoader;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.Prank.Setup;
using Branevia.Pepe.Common.Character;
using Branevia.Pepe.Common.CharacterBuild;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Characters
{
    public class CharacterLoader : INotifyBusyState
    {
        public CharacterLoader(ToolDataLoader toolDataLoader)
        {
            _toolDataLoader = toolDataLoader;
            _isBusy = false;
            _loadingCount = 0;
            _objectFactory = new CharacterObjectFactory();
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            private set
            {
                bool oldState = _isBusy;
                _isBusy = value;
                // Raises only on a real change, so repeated true assignments while loads overlap
                // fire a single event.
                if (value != oldState && OnBusyStateChanged != null)
                {
                    OnBusyStateChanged(value);
                }
            }
        }

        public event Action<bool> OnBusyStateChanged;

        private Dictionary<string, IList<AnimationClip>> GetAnimations(CharacterImpl charImpl)
        {
            // Reaction and skill states share one case-insensitive map, so two state names that
            // differ only in case, even across the two lists, make Add throw.
            var animations = new Dictionary<string, IList<AnimationClip>>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < charImpl.ReactionStates.Count; i++)
            {
                NamedClips stateClips = charImpl.ReactionStates[i];
                animations.Add(stateClips.Name, stateClips.Clips);             
            }

            for (int i = 0; i < charImpl.SkillStates.Count; i++)
            {
                NamedClips stateClips = charImpl.SkillStates[i];
                animations.Add(stateClips.Name, stateClips.Clips);
            }

            return animations;
        }

        private Dictionary<string, string> GetPropOverrides(CharacterImpl charImpl)
        {
            var propOverrides = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < charImpl.PropOverride.Count; i++)
            {
                var propOverride = charImpl.PropOverride[i];
                propOverrides.Add(propOverride.PropId, propOverride.NewPropId);
            }
            return propOverrides;
        }

        public void LoadCharacter(string sceneObjId, string characterId, string characterName, int layer, int skin, 
            Action<CharacterData> callback)
        {
            // Two overlapping loads raise the count to 2; the first to finish drops it to 1 with
            // IsBusy still true, and the second drops it to 0 and fires false.
            IsBusy = true;
            _loadingCount++;

            ICharacterInstanceHandle loadedModel = null;
            CharacterImpl loadedImpl = null;

            var loadData = new CharacterLoadData
            {
                SceneObjectId = sceneObjId,
                Callback = callback
            };
            
            // Both lambdas capture the locals, so each callback reads the other's current value
            // when it runs, and the out parameter writes its own result back into the shared
            // local.
            Action<ICharacterInstanceHandle> onCharacterModelLoaded = handle => OnCharacterModelLoaded(handle, out loadedModel, loadedImpl, loadData);
            Action<CharacterImpl> onCharacterImplLoaded = impl => OnCharacterImplLoaded(impl, out loadedImpl, loadedModel, loadData);
            
            _objectFactory.BuildCharacter(characterId, onCharacterModelLoaded, null, layer, skin);
            _toolDataLoader.LoadCharacterImpl(characterName, onCharacterImplLoaded);
        }

        private void OnCharacterModelLoaded(ICharacterInstanceHandle loadedModel, out ICharacterInstanceHandle modelRef, CharacterImpl characterImpl, 
            CharacterLoadData loadData)
        {
            // Freeing the handle is tied to the GameObject's destruction, so whoever destroys the
            // instance also releases its assets.
            loadedModel.Instance.AddComponent<OnDestroyCharacterHelper>().OnBeingDestroyed =
                _ => loadedModel.Free();
            
            modelRef = loadedModel;

            // A null impl means the tool data has not arrived yet; its callback will finish the
            // assembly.
            if (characterImpl == null)
                return;
            
            OnDependenciesLoaded(modelRef, characterImpl, loadData);
        }

        private void OnCharacterImplLoaded(CharacterImpl loadedImpl, out CharacterImpl implRef, ICharacterInstanceHandle model, 
            CharacterLoadData loadData)
        {
            implRef = loadedImpl;

            // A null model means the model is still building; OnCharacterModelLoaded will finish
            // the assembly.
            if (model == null)
                return;
            
            OnDependenciesLoaded(model, implRef, loadData);
        }
        
        private void OnDependenciesLoaded(ICharacterInstanceHandle model, CharacterImpl impl, CharacterLoadData loadData)
        {
            _loadingCount--;
                    
            var sceneObject = model.Instance.GetComponent<ISceneObject>();
            var animations = GetAnimations(impl);
            var propOverrides = GetPropOverrides(impl);
            var skills = impl.PrankSkill.Select(i => i.SkillId).ToList();

            CharacterData characterData = new CharacterData(sceneObject, animations, skills, propOverrides);
            // Set before invoking the callback, so a listener sees the updated busy state even if
            // the callback starts another load.
            IsBusy = _loadingCount > 0;
            loadData.Callback(characterData);
        }

        private struct CharacterLoadData
        {
            public string SceneObjectId;
            public Action<CharacterData> Callback;
        }
        
        private bool _isBusy;
        private readonly CharacterObjectFactory _objectFactory;
        private readonly ToolDataLoader _toolDataLoader;
        private int _loadingCount;
    }
}
