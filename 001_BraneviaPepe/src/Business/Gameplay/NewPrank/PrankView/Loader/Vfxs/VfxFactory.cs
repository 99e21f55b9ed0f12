/*
 * Instantiates a VFX prefab with no parent and makes it a VFX scene object that renders at the
 * particle layer and carries a follower component. When the prefab has no prank VFX component, a
 * one-shot VFX component is added.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Vfx;
using Branevia.Util;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Vfxs
{
    public class VfxFactory
    {
        public IVfxSceneObject CreateVfx(Transform instance)
        {
            var vfxInstance = Object.Instantiate(instance).gameObject;

            var vfxHelper = vfxInstance.GetComponent<IPrankVfxComponent>();
            if (vfxHelper == null)
            {
                Debug.LogWarningFormat("[VfxFactory::CreateVfx] Vfx '{0}' does not have a prank vfx component. Adding 'OneShotVfxComponent'.", instance.name);
                // The warning makes prefabs that lack the component easy to spot; playback then
                // relies on the one-shot component.
                vfxInstance.AddComponent<OneShotVfxComponent>();
            }

            IVfxSceneObject vfx = vfxInstance.AddRequiredComponent<VfxSceneObject>();
            vfx.RenderAtParticleLayer = true;

            vfxInstance.AddRequiredComponent<FollowerComponent>();

            return vfx;
        }
    }
}
