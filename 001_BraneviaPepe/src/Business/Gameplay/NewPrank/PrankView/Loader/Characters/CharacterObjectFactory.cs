/*
 * Turns a freshly built character instance into a prank-scene actor. It adds the actor, animation,
 * follow, buffering, event and sound components. It then instantiates a death animation prefab
 * from Resources and wires it both ways with the character component. It looks up the character's
 * game item to attach an eye animation, whose asset handle is added to the instance handle.
 * Finally it activates the object and invokes the callback synchronously.
 */
using System;
using Branevia.DataStructures;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Data;
using Frictionless;

using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Actors;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using Branevia.Pepe.Business.Gameplay.Prank.Data;
using Branevia.Pepe.Business.Gameplay.Prank.Setup;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.CharacterBuild;
using Branevia.Pepe.Common.Character;
using Branevia.Pepe.Common;
using Branevia.Pepe.Common.Util.Animation;
using Branevia.Pepe.Core.Audio;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Util;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Characters
{
    public class CharacterObjectFactory : CharacterObjectFactoryBase<object>
    {
        private const string _deathAnimationPath = "prank/particles/death_animation";

        protected override void ProcessInstance(string id, CharacterInstanceHandle instanceHandle, 
            object parameters, Action<ICharacterInstanceHandle> callback)
        {
            GameObject charGO = instanceHandle.Instance;
            
            // Generic required components
            SceneActor actor = charGO.AddRequiredComponent<SceneActor>();
            CharacterComponent character = charGO.AddRequiredComponent<CharacterComponent>();
            AnimationComponent animation = charGO.AddRequiredComponent<AnimationComponent>();
            FollowerComponent follower = charGO.AddRequiredComponent<FollowerComponent>();
            charGO.AddRequiredComponent<AnimationBuffer>();
            charGO.AddRequiredComponent<SubHelperContainerComponent>();
            charGO.AddRequiredComponent<EventDispatcherComponent>();
            charGO.AddRequiredComponent<PepeSoundDispatcher>();

            GameObject deathAnim = Resources.Load<GameObject>(_deathAnimationPath);
            // Each character gets its own death animation object, cloned from the Resources
            // prefab, rather than sharing one.
            var deathAnimation = Object.Instantiate(deathAnim).GetComponent<DeathAnimationComponent>();
            character.SetUpComponent(deathAnimation, follower);

            actor.SetUpComponent(character);
            deathAnimation.SetUpComponent(character);

            animation.CanBlend = true;

            var gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();

            // The character id resolves to a game item, and that item's name selects the eye
            // animation.
            GIBaseItem gameItem = gameItemFacade.GetGameItemById(id, GameItemType.Character);

            var eyeHandle = _assetFacade.AttachEyeAnimation(gameItem.Name, charGO);
            // Registering the eye handle on the instance handle lets it be released together with
            // the character.
            instanceHandle.AddAssetHandle(eyeHandle);

            // Activated only after every component is wired, just before the caller receives the
            // handle.
            charGO.SetActive(true);

            callback.Invoke(instanceHandle);
        }
    }
}
