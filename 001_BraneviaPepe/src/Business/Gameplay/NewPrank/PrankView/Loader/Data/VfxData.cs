/*
 * Pairs a VFX id with its scene object, both fixed at construction.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Vfx;
using Branevia.Pepe.Common.CharacterBuild;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Data
{
    public class VfxData
    {
        public VfxData(string id, IVfxSceneObject vfxSceneObject)
        {
            Id = id;
            VfxSceneObject = vfxSceneObject;
        }

        public string Id { get; private set; }
        public IVfxSceneObject VfxSceneObject { get; private set; }
    }
}
