/*
 * Loads a region's background scene additively and reports the load through IsBusy and its change
 * event. Most scenes come from asset bundles and are recorded so Dispose can free them. The intro
 * background is instead loaded from the project's built scenes and polled every update until done.
 * LoadRegion returns the region data at once, before the scene has finished loading, so callers
 * watch the busy state.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Data;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.ToolImplLoader;
using Branevia.Pepe.Business.Gameplay.Prank.Data;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Util;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Region
{
    public class RegionLoader : INotifyBusyState
    {
        AsyncOperation _oper;
        bool _isBusy;

        readonly ToolDataLoader _dataLoader;
        readonly List<string> _bundleLoadedSceneList;

        const string _introBackgroundSceneName = "forest_background";

        public RegionLoader(ToolDataLoader dataLoader)
        {
            _dataLoader = dataLoader;
            _isBusy = false;
            _bundleLoadedSceneList = new List<string>();
        }

        /// <summary>
        /// The event fires only on an actual change, so setting true twice notifies once.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                var oldState = _isBusy;
                _isBusy = value;

                if (oldState != value && OnBusyStateChanged != null)
                {
                    OnBusyStateChanged(value);
                }
            }
        }

        public event Action<bool> OnBusyStateChanged;

        void LoadBackground(RegionConfig regionConfig)
        {
            IsBusy = true;

            var sceneName = regionConfig.PrankSceneName;

            //Load from asset
            if (sceneName != _introBackgroundSceneName)
            {
                // Recorded so Dispose can free it; the project-loaded intro scene is never added
                // to this list.
                _bundleLoadedSceneList.Add(sceneName);
                AssetBundleLoadFacade.AssetLoader.LoadSceneAsync(sceneName, LoadSceneMode.Additive, string.Empty, () => IsBusy = false);
                return;
            }
            
            //Load from project
            _oper = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            // The operation is polled on each update tick through WaitSceneLoad until it reports
            // done.
            EventProxy.OnUpdate.AddListener(WaitSceneLoad);
        }

        void WaitSceneLoad()
        {
            // Returns early while loading, and does nothing once _oper has been cleared.
            if (_oper == null || !_oper.isDone) { return; }

            // Unsubscribes first so polling stops as soon as the scene is ready.
            EventProxy.OnUpdate.RemoveListener(WaitSceneLoad);
            IsBusy = false;
            _oper = null;
        }

        public RegionData LoadRegion(string regionId)
        {
            var regionConfig = _dataLoader.LoadRegion(regionId);
            LoadBackground(regionConfig);

            return new RegionData(regionId, regionConfig);
        }
                
        /// <summary>
        /// Frees only the bundle-loaded scenes and clears the list, so a second call frees nothing
        /// more.
        /// </summary>
        public void Dispose()
        {
            for (var i = 0; i < _bundleLoadedSceneList.Count; i++)
            {
                AssetBundleLoadFacade.AssetLoader.FreeScene(_bundleLoadedSceneList[i]);
            }

            _bundleLoadedSceneList.Clear();
        }
    }
}
