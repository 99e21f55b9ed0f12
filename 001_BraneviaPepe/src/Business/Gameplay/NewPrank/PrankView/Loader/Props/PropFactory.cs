/*
 * Turns a prop prefab into a live prop scene object. It instantiates the prefab under the given
 * parent and strips any scene-object components the prefab carries. It then attaches the prop and
 * follower components, plus an animation component when the root has an Animator. The follower is
 * pointed at the supplied helper, and every camera inside the prop, including inactive ones, is
 * set not to clear.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Props;
using Branevia.Util;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Props
{
    public class PropFactory
    {
        /// <summary>
        /// Running counter shared by every call in the process; nothing here resets it, so instance
        /// suffixes keep increasing across loads.
        /// </summary>
        static int _count;

        public static IPropSceneObject InstantiateProp(Transform propPrefab, string propId, Transform parent, IHelperComponent defaultHelper)
        {
            var instance = Object.Instantiate(propPrefab, parent).gameObject;

            //Remove any BaseSceneObject on the root
            var rootSceneObject = instance.GetComponent<BaseSceneObject>();
            if (rootSceneObject != null)
            {
                Object.Destroy(rootSceneObject);
            }

            //Remove any BaseSceneObject on the prop's children
            var sceneObjects = instance.GetComponentsInChildren<BaseSceneObject>();
            for (var i = 0; i < sceneObjects.Length; i++)
            {
                Object.Destroy(sceneObjects[i]);
            }

            if (instance.GetComponent<Animator>() != null)
            {
                instance.AddRequiredComponent<AnimationComponent>();
            }

            //Set everything needed for the PropSceneObject
            IPropSceneObject prop = instance.AddRequiredComponent<PropSceneObject>();
            prop.Identifier = propId;
            // Appends the counter so instance names stay distinct: two instances of a prefab named
            // Hat become Hat(Clone)0 and Hat(Clone)1.
            instance.name += _count++;

            IFollowerComponent componentManager = instance.AddRequiredComponent<FollowerComponent>();
            ((FollowerComponent)componentManager).FollowParentLayer = false;
            // Default and target helper start as the same object, so the prop follows the default
            // helper until a different target is set.
            componentManager.SetDefaultHelper(defaultHelper);
            componentManager.SetTargetHelper(defaultHelper);

            //Clear flags must be 'nothing' in all cameras
            var cameras = instance.GetComponentsInChildren<Camera>(true);
            for (var i = 0; i < cameras.Length; i++)
            {
                // Nothing leaves the colour and depth buffers as earlier cameras drew them, so a
                // prop camera draws over the scene instead of wiping it.
                cameras[i].clearFlags = CameraClearFlags.Nothing;
            }

            return prop;
        }
    }
}
