/*
 * Turns a VFX id into VfxData. The asset is fetched through the shared ToolDataLoader, and once it
 * arrives its prefab is instantiated by a VfxFactory and paired with the asset's name.
 */
using System;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Data;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.ToolImplLoader;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Vfxs
{
    public class VfxLoader
    {
        readonly ToolDataLoader _toolDataLoader;
        readonly VfxFactory _vfxFactory;

        public VfxLoader(ToolDataLoader toolDataLoader)
        {
            _toolDataLoader = toolDataLoader;
            _vfxFactory = new VfxFactory();
        }

        public void LoadVfx(string vfxId, Action<VfxData> callback)
        {
            _toolDataLoader.LoadVfx(vfxId, impl => OnVfxLoaded(impl, callback));
        }

        void OnVfxLoaded(global::Branevia.Pepe.Business.Gameplay.NewPrank.AnimationToolNew.Model.VfxImplNew vfxImpl, Action<VfxData> callback)
        {
            // A missing asset or prefab yields a null VfxData instead of an exception, so callers
            // must check for null.
            if (vfxImpl == null || vfxImpl.Prefab == null)
            {
                callback(null);
                return;
            }

            var vfx = _vfxFactory.CreateVfx(vfxImpl.Prefab.transform);
            callback(new VfxData(vfxImpl.name, vfx));
        }
    }
}
