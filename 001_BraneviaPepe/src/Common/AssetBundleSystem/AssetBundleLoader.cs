/*
 * Loads Unity assets out of asset bundles listed in a bundle manifest, either synchronously or
 * through coroutines started on Branevia.Util.EventProxy, and tracks each loaded object in a
 * reference-counted AssetEntry. A request resolves the bundle name and loads the bundle's manifest
 * dependencies first. It turns the not-yet-tracked assets of each dependency bundle into entries,
 * which the requested asset then holds references on. Bundles are counted by name and unloaded
 * with Unload(false) once the last request releases them, while objects live on until their entry
 * count reaches zero. Destroyed entries raise a flag that a long-running coroutine answers with
 * Resources.UnloadUnusedAssets, and counts can be saved and restored with the push and pop
 * methods. The single-asset load calls run Initialize lazily, and Reset or Dispose stop recorded
 * coroutines and drop all bundle state.
 */
using System.IO;
using System.Text;
using UnityEngine;
using Cymetec;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Branevia.Pepe.Common.AssetFacade;
using Branevia.Pepe.Common.AssetFileSystem;

namespace Branevia.Pepe.Common.AssetBundleSystem
{
    /// <summary>
    /// Each instance keeps its own entry list, bundle cache and coroutine handles; none of this
    /// state is static.
    /// </summary>
    public class AssetBundleLoader : IAssetLoader, IDisposable
    {
        /// <summary>
        /// Reference-counted wrapper around one loaded object, keyed by its lowercase asset path in
        /// Name; it also holds one reference on each dependency entry it lists, which is released
        /// when this entry is destroyed.
        /// </summary>
        public class AssetEntry
        {
            public readonly string Name;

            public UnityEngine.Object Asset { get; private set; }

            private readonly List<AssetEntry> _dependencyAssets;
            private bool _destroyed;
            /// <summary>
            /// The top of the stack is the live count, and lower items are counts saved by
            /// PushState; it starts as a single 0, so a new entry only reaches 1 once
            /// AddAssetReference runs.
            /// </summary>
            private readonly Stack<int> _referenceStack = new Stack<int>();

            public AssetEntry(string name, UnityEngine.Object asset, List<AssetEntry> dependencyAssets = null)
            {
                Name = name;
                Asset = asset;
                _dependencyAssets = dependencyAssets ?? new List<AssetEntry>();
                _referenceStack.Push(0);
            }

            /// <summary>
            /// Reading peeks and writing replaces the top item, so ++ and -- only change the
            /// innermost level.
            /// </summary>
            private int _references
            {
                get { return _referenceStack.Peek(); }
                set
                {
                    _referenceStack.Pop();
                    _referenceStack.Push(value);
                }
            }

            /// <summary>
            /// Duplicates the current count as a new level; for example, count 1 becomes [1,1], and
            /// two AddReference calls then give [1,3].
            /// </summary>
            public void PushState()
            {
                _referenceStack.Push(_references);
            }

            /// <summary>
            /// Restores the count saved by the matching PushState and destroys only when the
            /// discarded level had references and the restored one has none: [1,3] leaves 1 and
            /// lives, [0,2] destroys, [0,0] does not. An entry created after the push has a single
            /// level and is destroyed outright.
            /// </summary>
            public void PopState(AssetBundleLoader loader)
            {
                if (_referenceStack.Count == 1)
                {
                    Destroy(loader);
                    return;
                }

                var previousRefs = _references;
                _referenceStack.Pop();
                if (previousRefs > 0 && _references <= 0)
                {
                    Destroy(loader);
                }
            }

            public void AddReference()
            {
                _references++;
            }

            /// <summary>
            /// Ignored once destroyed, which keeps releases that arrive after teardown from pushing
            /// the count further down.
            /// </summary>
            public void DecreaseReference(AssetBundleLoader loader)
            {
                if (_destroyed)
                {
                    return;
                }

                _references--;
                if (_references <= 0)
                {
                    Destroy(loader);
                }
            }

            /// <summary>
            /// Idempotent teardown: removes the entry from the loader's list and releases one
            /// reference on every dependency, which may cascade into their own Destroy calls. It
            /// then unloads the object and asks the collection coroutine to run.
            /// </summary>
            public void Destroy(AssetBundleLoader loader)
            {
                if (_destroyed)
                {
                    return;
                }

                _destroyed = true;

                loader.LoadedAssets.Remove(this);

                //Allow asset dependencies to be unloaded as well
                foreach (var asset in _dependencyAssets)
                {
                    asset.DecreaseReference(loader);
                }

                AssetUtils.UnloadAsset(Asset);
                Asset = null;

                // Read by CollectAssetsRoutine on a later frame, so several destroys in one frame
                // lead to a single UnloadUnusedAssets call.
                loader._shouldCollectAssets = true;
            }
        }

        /// <summary>
        /// One loaded bundle plus the dependency entries collected while loading it; the same
        /// instance is handed to every request for that bundle name until the bundle is released.
        /// </summary>
        private class AssetBundleLoadResult
        {
            public readonly AssetBundle Bundle;
            public readonly List<AssetEntry> DependencyAssets;
            /// <summary>
            /// Stays false until the first asset entry is built from this result. That entry takes
            /// over the references the dependency loads already added, and each later entry adds
            /// one more per dependency. Example: dependency asset b1 starts at 1, entry a1 claims
            /// it, entry a2 raises it to 2, and destroying both returns it to 0.
            /// </summary>
            public bool DependenciesClaimed;

            public AssetBundleLoadResult(AssetBundle bundle, List<AssetEntry> dependencies)
            {
                Bundle = bundle;
                DependencyAssets = dependencies;
            }
        }

        private AssetBundleManifest _assetBundleManifest;
        private AssetFileManager _assetFileManager;
        private bool _isRemoteInitialized;

        /// <summary>
        /// Bundle names whose async load is in progress; other coroutines asking for the same name
        /// poll until its result appears instead of opening it again.
        /// </summary>
        private readonly List<string> _loadingAssetBundles = new List<string>();
        /// <summary>
        /// Multiset of outstanding bundle requests: each load adds the name once and each release
        /// removes one copy, so the count of a name is how many holders remain.
        /// </summary>
        private readonly List<string> _assetBundleRequests = new List<string>();
        /// <summary>
        /// Live load results, matched on Bundle.name, so one result is reused by every later
        /// request for that bundle name.
        /// </summary>
        private readonly List<AssetBundleLoadResult> _requestedAssetBundles = new List<AssetBundleLoadResult>();
        /// <summary>
        /// Asset paths currently being loaded by a coroutine, so a second request for the same path
        /// waits for the first.
        /// </summary>
        private readonly List<string> _loadingAssets = new List<string>();
        /// <summary>
        /// Every tracked entry, searched linearly by Name or by object; an entry leaves the list
        /// through Destroy, UnloadAllAssets or Dispose.
        /// </summary>
        public readonly List<AssetEntry> LoadedAssets = new List<AssetEntry>();
        /// <summary>
        /// Opened bundles by name, checked before a file is opened because Unity refuses to open
        /// the same bundle twice.
        /// </summary>
        private readonly Dictionary<string, AssetBundle> _assetBundleCache = new Dictionary<string, AssetBundle>();

        private bool _shouldCollectAssets;
        /// <summary>
        /// Filled lazily by GetPrefabsStartingWith; an empty list is read as not yet filled.
        /// </summary>
        private List<string> _allBundles = new List<string>();

        private readonly int _instanceId;
        /// <summary>
        /// Handles of started coroutines, kept so Reset can stop them.
        /// </summary>
        private readonly List<Coroutine> _runningCoroutines = new List<Coroutine>();

        public AssetBundleLoader()
        {
            // Random id from 0 to 100000000 that tags this loader's breadcrumbs; for example,
            // Range returning 0.4 gives 40000000.
            _instanceId = Mathf.RoundToInt(UnityEngine.Random.Range(0f, 1f)*100000000);

            var builder = new StringBuilder();
            builder.AppendFormat("[{0}] Instantiating new AssetBundleLoader.", _instanceId);
            builder.AppendLine();
            CymetecPlatform.Instance.LeaveErrorReportingBreadcrumb(builder.ToString());
        }

        /// <summary>
        /// Initialization is judged only by the manifest, so once Dispose clears it the next load
        /// call initializes again.
        /// </summary>
        private bool _isInitialized
        {
            get { return _assetBundleManifest != null; }
        }

        #region Public methods
        /// <summary>
        /// Compares by object reference across all entries, so the cost grows with LoadedAssets.
        /// </summary>
        public bool IsAssetTracked(UnityEngine.Object asset)
        {
            return LoadedAssets.Any(x => x.Asset == asset);
        }

        /// <summary>
        /// Adds the entry to the list once and raises its count on every call; both the fresh-load
        /// and cache-hit paths come through here.
        /// </summary>
        private void AddAssetReference(AssetEntry assetEntry)
        {
            if (!LoadedAssets.Contains(assetEntry))
            {
                LoadedAssets.Add(assetEntry);
            }
            assetEntry.AddReference();
        }

        /// <summary>
        /// Untracked objects are ignored; otherwise one reference is dropped, and at zero the entry
        /// and any dependency whose count also falls to zero are destroyed.
        /// </summary>
        public void RemoveAssetReference(UnityEngine.Object asset)
        {
            var assetEntry = LoadedAssets.FirstOrDefault(item => item.Asset == asset);
            if (assetEntry == null)
            {
                return;
            }
            assetEntry.DecreaseReference(this);
        }

        /// <summary>
        /// Iterates a copy because Destroy removes entries from LoadedAssets, which would break
        /// enumeration of the live list; counts and saved levels are bypassed.
        /// </summary>
        public void UnloadAllAssets()
        {
            var trackedAssets = LoadedAssets.ToList();
            foreach (var trackedAsset in trackedAssets)
            {
                trackedAsset.Destroy(this);
            }
            LoadedAssets.Clear();
        }
        #endregion

        #region Bundle references
        private void AddBundleReference(string assetBundleName)
        {
            _assetBundleRequests.Add(assetBundleName);
        }

        /// <summary>
        /// Drops one copy of the name. Only when no copies remain is the bundle unloaded and
        /// removed from the request list and the cache; Unload(false) keeps objects already loaded
        /// from it. Example: two requests for a bundle need two releases before it is unloaded.
        /// </summary>
        private void RemoveBundleReference(string assetBundleName, AssetBundleLoadResult assetBundleLoadResult)
        {
            _assetBundleRequests.Remove(assetBundleName);

            if (!_assetBundleRequests.Contains(assetBundleName))
            {
                _requestedAssetBundles.Remove(assetBundleLoadResult);
                assetBundleLoadResult.Bundle.Unload(false);
                LogBundles(assetBundleName, false);
                if (_assetBundleCache.ContainsKey(assetBundleName))
                {
                    _assetBundleCache.Remove(assetBundleName);
                }
            }
        }
        #endregion

        #region Resource deallocation

        /// <summary>
        /// Runs for the loader's lifetime. It checks the flag once a frame, clears it, waits one
        /// more frame and then waits for UnloadUnusedAssets to finish; a flag raised during that
        /// wait is handled on the next pass.
        /// </summary>
        private IEnumerator CollectAssetsRoutine()
        {
            while (true)
            {
                yield return null;
                if (_shouldCollectAssets)
                {
                    _shouldCollectAssets = false;
                    yield return null;
                    yield return Resources.UnloadUnusedAssets();
                }
            }
        }
        #endregion

        /// <summary>
        /// Loads the manifest bundle synchronously and keeps its AssetBundleManifest object. It
        /// unloads that bundle with Unload(false) so the manifest object stays usable, and throws
        /// FileNotFoundException when the manifest asset is missing, leaving the loader
        /// uninitialized.
        /// </summary>
        public void Initialize()
        {
            if (_isInitialized)
            {
                return;
            }

            //Load the bundle 'manifest'
            AssetBundle manifestBundle = AssetBundle.LoadFromFile(GetAssetBundleFullPath("android"));

            _assetBundleManifest = manifestBundle.LoadAsset("AssetBundleManifest") as AssetBundleManifest;
            if (_assetBundleManifest == null)
            {
                throw new FileNotFoundException("AssetBundleManifest not found.");
            }

            manifestBundle.Unload(false);
            _assetFileManager =
                Frictionless.ServiceFactory.Instance.Resolve<AssetFileManager>();

            // Uses a separate flag so re-initializing after Dispose does not start a second
            // collection coroutine.
            if (!_isRemoteInitialized)
            {
                _isRemoteInitialized = true;

                Branevia.Util.EventProxy.StartCoroutine(CollectAssetsRoutine());
            }
        }

        /// <summary>
        /// Lets load calls run without an explicit Initialize; an exception from Initialize
        /// surfaces from the load call itself.
        /// </summary>
        private void CheckInitialized()
        {
            if (!_isInitialized)
            {
                Initialize();
            }
        }

        private string[] GetAllAssetBundlesNames()
        {
            return _assetBundleManifest.GetAllAssetBundles();
        }

        /// <summary>
        /// Bundle names are cached with an "Assets/" prefix so callers can match project-style
        /// paths; for example, bundle "prefabs/ui/button" matches the prefix "Assets/prefabs/ui".
        /// If the manifest lists no bundles, the query repeats on every call.
        /// </summary>
        public IEnumerable<string> GetPrefabsStartingWith(string prefix)
        {
            if (!_allBundles.Any())
            {
                _allBundles = _assetBundleManifest.GetAllAssetBundles().Select(bundle => "Assets/" + bundle).ToList();
            }
            return _allBundles.Where(bundle => bundle.StartsWith(prefix));
        }

        #region Synchronous load calls

        /// <summary>
        /// Returns the tracked object with one new reference taken, or null when the bundle or
        /// asset cannot be loaded; with unloadBundle false, the bundle reference stays held after
        /// the load.
        /// </summary>
        public UnityEngine.Object LoadAsset(string assetPath, string assetBundleName = "", bool unloadBundle = true)
        {
            CheckInitialized();

            if (string.IsNullOrEmpty(assetBundleName))
            {
                assetBundleName = AssetBundlePaths.AssetPathToBundleName(assetPath);
            }

            // Lowercased after the bundle name is derived, so the name lookup sees the original
            // casing while entry names match the lowercase names GetAllAssetNames reports for
            // dependency assets.
            assetPath = assetPath.ToLower();

            var assetEntry = LoadAssetFromBundle(assetPath, assetBundleName, null, unloadBundle);
            return assetEntry != null ? assetEntry.Asset : null;
        }

        /// <summary>
        /// A hit on Name just adds a reference. On a miss it uses the supplied load result or
        /// requests the bundle, then loads the object and builds the entry over the result's
        /// dependency list. Dependency loads supply the result so the bundle is not requested
        /// again.
        /// </summary>
        private AssetEntry LoadAssetFromBundle(string assetPath, string assetBundleName, AssetBundleLoadResult assetBundleLoadResult = null, bool unloadBundle = true)
        {
            var assetEntry = LoadedAssets.FirstOrDefault(item => item.Name == assetPath);

            if (assetEntry == null)
            {
                // A null result means the bundle file could not be opened.
                AssetBundleLoadResult loadResult = assetBundleLoadResult ?? LoadAssetBundle(assetBundleName);
                if (loadResult == null)
                {
                    return null;
                }

                var loadedAsset = loadResult.Bundle.LoadAsset(assetPath);
                if (loadedAsset == null)
                {
                    return null;
                }

                // Only the second and later entries built from this result add references to the
                // dependencies; the first claims the ones already taken.
                if (loadResult.DependenciesClaimed)
                {
                    foreach (var dependency in loadResult.DependencyAssets)
                    {
                        dependency.AddReference();
                    }
                }
                loadResult.DependenciesClaimed = true;
                assetEntry = new AssetEntry(assetPath, loadedAsset, loadResult.DependencyAssets);

                // Dependency loads pass false here and release the bundle once, after all of its
                // assets are loaded.
                if (unloadBundle)
                {
                    RemoveBundleReference(assetBundleName, loadResult);
                }
            }

            AddAssetReference(assetEntry);
            return assetEntry;
        }

        /// <summary>
        /// Every call adds a bundle reference first, even when it returns an existing result, so
        /// each caller releases once. A new load resolves all dependencies before opening this
        /// bundle, so their objects are loaded before this bundle's assets are requested.
        /// </summary>
        private AssetBundleLoadResult LoadAssetBundle(string assetBundleName, string log = "")
        {
            //Add log
            log = log + (string.IsNullOrEmpty(log) ? string.Empty : " + ") + assetBundleName; 
            AddBundleReference(assetBundleName);

            //Bundle has already been requested
            var assetBundleLoadResult = _requestedAssetBundles.FirstOrDefault(item => item.Bundle.name == assetBundleName);
            // The reference added above is this caller's claim on the shared result.
            if (assetBundleLoadResult != null)
            {
                return assetBundleLoadResult;
            }

            var dependencyAssets = GetDependencyAssets(assetBundleName, log); //Dependencies are always loaded synchronously

            var assetBundlePath = GetAssetBundleFullPath(assetBundleName);

            if (!_assetBundleCache.ContainsKey(assetBundleName))
            {
                LogBundles(assetBundleName, true);
                AssetBundle assetBundle = AssetBundle.LoadFromFile(assetBundlePath);
                if (assetBundle == null)
                {
                    return null;
                }
                _assetBundleCache.Add(assetBundleName, assetBundle);
            }

            //At this point the bundle has been loaded and dependencies collected
            var result = new AssetBundleLoadResult(_assetBundleCache[assetBundleName], dependencyAssets);
            _requestedAssetBundles.Add(result);

            return result;
        }

        /// <summary>
        /// Uses GetAllDependencies, which lists direct and indirect dependencies. For each bundle
        /// it creates entries for assets not yet tracked, skipping paths ending in
        /// importsettings.asset. Assets already tracked are left out of the returned list, so the
        /// requesting entry holds no reference on them.
        /// </summary>
        private List<AssetEntry> GetDependencyAssets(string assetBundleName, string log)
        {
            var dependencyAssets = new List<AssetEntry>();

            if (_assetBundleManifest != null)
            {
                var dependencyBundleNames = _assetBundleManifest.GetAllDependencies(assetBundleName).ToList();
                foreach (var dependencyBundleName in dependencyBundleNames)
                {
                    //Load the dependency asset bundle
                    AssetBundleLoadResult dependencyBundleLoadResult = LoadAssetBundle(dependencyBundleName, log);

                    //Get all assets from the dependency bundle
                    var assetNames = dependencyBundleLoadResult.Bundle.GetAllAssetNames().ToList();

                    //Check if any assets have already been cached
                    var notLoadedAssets = assetNames.Where(item => LoadedAssets.All(entry => entry.Name != item))
                                                    .Where(item => !item.EndsWith("importsettings.asset",
                                                                                  StringComparison.OrdinalIgnoreCase)).ToList();

                    //Load Assets that we haven't loaded previously
                    foreach (var assetName in notLoadedAssets)
                    {
                        // Reuses the dependency's load result with unloadBundle false, so one
                        // bundle reference covers all its assets; each new entry starts at one
                        // reference, which the requesting bundle's first entry later claims.
                        AssetEntry assetEntry = LoadAssetFromBundle(assetName, dependencyBundleName,
                                                                    dependencyBundleLoadResult, unloadBundle: false);
                        if (assetEntry != null)
                        {
                            dependencyAssets.Add(assetEntry);
                        }
                    }

                    //Retain the result of this bundle load by adding our assets. Don't unload bundle yet since
                    //the asset is handled by us.

                    RemoveBundleReference(dependencyBundleName, dependencyBundleLoadResult);
                }
            }

            return dependencyAssets;
        }

        #endregion
        #region Asynchronous Load Calls

        /// <summary>
        /// Null handles are pruned here and in Reset before the list is used.
        /// </summary>
        private void AddToRunningCoroutines(Coroutine coroutine)
        {
            _runningCoroutines.RemoveAll(item => item == null);
            _runningCoroutines.Add(coroutine);
        }

        /// <summary>
        /// Starts the load on EventProxy and records the handle so Reset can stop it; the callback
        /// receives the object, which may be null.
        /// </summary>
        public void LoadAssetAsync(string assetPath, Action<UnityEngine.Object> callback, string assetBundleName = "",
                                   bool unloadBundle = true, float delay = 0f)
        {
            var coroutine = Branevia.Util.EventProxy.StartCoroutine(LoadAssetAsyncCoroutine(assetPath, callback, assetBundleName, unloadBundle));
            AddToRunningCoroutines(coroutine);
        }

        /// <summary>
        /// Mirrors LoadAsset's name resolution and lowercasing, then waits on
        /// LoadAssetFromBundleAsync and passes only the entry's object to the caller.
        /// </summary>
        private IEnumerator LoadAssetAsyncCoroutine(string assetPath, Action<UnityEngine.Object> callback,
                                                    string assetBundleName = "", bool unloadBundle = true)
        {
            CheckInitialized();

            if (string.IsNullOrEmpty(assetBundleName))
            {
                assetBundleName = AssetBundlePaths.AssetPathToBundleName(assetPath);
            }

            assetPath = assetPath.ToLower();

            var coroutine = Branevia.Util.EventProxy.StartCoroutine(LoadAssetFromBundleAsync(assetPath, assetBundleName, assetEntry =>
            {
                if (callback != null)
                {
                    callback(assetEntry.Asset);
                }
            }, unloadBundle: unloadBundle));
            AddToRunningCoroutines(coroutine);
            yield return coroutine;
        }

        /// <summary>
        /// Async counterpart of LoadAssetFromBundle. A request for a path that another coroutine is
        /// loading polls each frame until that entry is tracked; if the other load ends without
        /// one, this request loads it itself. Unlike the synchronous path, an entry is created even
        /// when the bundle or object is missing, so its Asset can be null.
        /// </summary>
        private IEnumerator LoadAssetFromBundleAsync(string assetPath, string assetBundleName, Action<AssetEntry> callback, AssetBundleLoadResult assetBundleLoadResult = null, bool unloadBundle = true)
        {
            var assetEntry = LoadedAssets.FirstOrDefault(item => item.Name == assetPath);

            if (assetEntry == null)
            {
                //Wait if the asset is loading in case we can't get the 
                //dependency bundle is loading from another thread
                while (_loadingAssets.Contains(assetPath) && assetEntry == null)
                {
                    yield return null;
                    assetEntry = LoadedAssets.FirstOrDefault(item => item.Name == assetPath);
                }

                if (assetEntry == null)
                {
                    // Marked before the first yield so concurrent requests for this path wait
                    // rather than load it twice.
                    _loadingAssets.Add(assetPath);

                    //Load the asset bundle first if not present.
                    AssetBundleLoadResult loadResult = assetBundleLoadResult;
                    if (loadResult == null)
                    {
                        var coroutine = Branevia.Util.EventProxy.StartCoroutine(LoadAssetBundleAsync(assetBundleName,
                                                                        loadedBundleResult => loadResult = loadedBundleResult));
                        AddToRunningCoroutines(coroutine);
                        yield return coroutine;
                    }

                    UnityEngine.Object loadedAsset = null;
                    // Only a bundle that opened is queried; when unloadBundle is set, its
                    // reference is released after the object arrives.
                    if (loadResult.Bundle != null)
                    {
                        var request = loadResult.Bundle.LoadAssetAsync(assetPath);
                        yield return request;
                        loadedAsset = request.asset;

                        //Release the bundle reference only if the bundle wasn't loaded explicitly by this method
                        if (unloadBundle)
                        {
                            RemoveBundleReference(assetBundleName, loadResult);
                        }
                    }

                    if (loadResult.DependenciesClaimed)
                    {
                        foreach (var dependency in loadResult.DependencyAssets)
                        {
                            dependency.AddReference();
                        }
                    }
                    loadResult.DependenciesClaimed = true;
                    assetEntry = new AssetEntry(assetPath, loadedAsset, loadResult.DependencyAssets);

                    _loadingAssets.Remove(assetPath);
                }
            }

            // The reference is taken only when a callback is given, and every caller shown passes
            // one.
            if (callback != null)
            {
                AddAssetReference(assetEntry);
                callback(assetEntry);
            }
        }

        /// <summary>
        /// Async counterpart of LoadAssetBundle. It adds a reference and reuses a live result, or
        /// waits for a load of the same name already in progress. Otherwise it loads dependencies,
        /// ensures the file through AssetFileManager and opens the bundle. The callback gets a
        /// result whose Bundle is null when opening failed, and such results are not stored.
        /// </summary>
        private IEnumerator LoadAssetBundleAsync(string assetBundleName, Action<AssetBundleLoadResult> callback, string log = "")
        {
            log = log + (string.IsNullOrEmpty(log) ? string.Empty : " + ") + assetBundleName;
            AssetBundleLoadResult bundleLoadResult = null;

            AddBundleReference(assetBundleName);

            bundleLoadResult = _requestedAssetBundles.FirstOrDefault(item => item.Bundle.name == assetBundleName);

            //Bundle might be loading from another thread, so wait for a result if so.
            while (bundleLoadResult == null && _loadingAssetBundles.Contains(assetBundleName))
            {
                yield return null;
                bundleLoadResult = _requestedAssetBundles.FirstOrDefault(item => item.Bundle.name == assetBundleName);
            }

            if (bundleLoadResult == null)
            {
                // Set before the first yield so other coroutines asking for this name take the
                // waiting branch above.
                _loadingAssetBundles.Add(assetBundleName);

                var dependencyAssets = new List<AssetEntry>();
                //Load the bundle dependencies first
                var coroutine = Branevia.Util.EventProxy.StartCoroutine(GetDependencyAssetsAsync(assetBundleName, log, list => dependencyAssets = list));
                AddToRunningCoroutines(coroutine);
                yield return coroutine;

                // Checked against the manifest's full bundle list; a name outside it raises
                // FileNotFoundException inside the coroutine.
                if (!GetAllAssetBundlesNames().Contains(assetBundleName))
                {
                    throw new FileNotFoundException(assetBundleName + " is not present in AssetBundleManifest.");
                }

                // Asks AssetFileManager for a bundle it does not hold and suspends until Contains
                // reports it present.
                if (!_assetFileManager.Contains(assetBundleName))
                {
                    _assetFileManager.RequestBundle(assetBundleName, false);
                    yield return new WaitUntil(() => _assetFileManager.Contains(assetBundleName));
                }

                // Resolved after that wait, so the download-folder check in GetAssetBundleFullPath
                // sees the file state at that point.
                var assetBundlePath = GetAssetBundleFullPath(assetBundleName);

                if (!_assetBundleCache.ContainsKey(assetBundleName))
                {
                    LogBundles(assetBundleName, true);
                    
                    //Load bundle if not already requested
                    var assetBundleCreateRequest = AssetBundle.LoadFromFileAsync(assetBundlePath);
                    yield return assetBundleCreateRequest;

                    if (assetBundleCreateRequest.assetBundle != null)
                    {
                        _assetBundleCache.Add(assetBundleName, assetBundleCreateRequest.assetBundle);
                    }
                }

                // TryGetValue leaves cachedBundle null when the async open failed, which produces
                // the null-Bundle result passed to the callback.
                AssetBundle cachedBundle;
                _assetBundleCache.TryGetValue(assetBundleName, out cachedBundle);
                bundleLoadResult = new AssetBundleLoadResult(cachedBundle, dependencyAssets);

                _loadingAssetBundles.Remove(assetBundleName);

                if(bundleLoadResult.Bundle != null)
                {
                    _requestedAssetBundles.Add(bundleLoadResult);
                }
            }

            if (callback != null)
            {
                callback(bundleLoadResult);
            }
        }

        /// <summary>
        /// Writes an error-reporting breadcrumb that names the bundle and lists every bundle
        /// currently in the cache, tagged with the instance id.
        /// </summary>
        private void LogBundles(string assetBundleName, bool load)
        {
            var builder = new StringBuilder();
            builder.AppendFormat("[{0}] Going to ", _instanceId).Append(load ? "load" : "unload").Append(" bundle [").Append(assetBundleName).AppendLine("]. Bundles we are aware of:");
            foreach (var bundle in _assetBundleCache)
            {
                builder.Append("   ").AppendLine(bundle.Key);
            }
            CymetecPlatform.Instance.LeaveErrorReportingBreadcrumb(builder.ToString());
        }

        /// <summary>
        /// Async counterpart of GetDependencyAssets; dependency bundles and their assets are loaded
        /// strictly one after another, each in its own recorded coroutine, and the collected list
        /// is passed to the callback.
        /// </summary>
        private IEnumerator GetDependencyAssetsAsync(string assetBundleName, string log, Action<List<AssetEntry>> callback)
        {
            var dependencyAssets = new List<AssetEntry>();

            if (_assetBundleManifest != null)
            {
                var dependencyBundleNames = _assetBundleManifest.GetAllDependencies(assetBundleName).ToList();
                foreach (var dependencyBundleName in dependencyBundleNames)
                {
                    AssetBundleLoadResult dependencyBundleLoadResult = null;

                    //Load the dependency asset bundle
                    var coroutine = Branevia.Util.EventProxy.StartCoroutine(LoadAssetBundleAsync(dependencyBundleName, result => dependencyBundleLoadResult = result, log));
                    AddToRunningCoroutines(coroutine);
                    yield return coroutine;

                    //Get all assets from the dependency bundle
                    var assetNames = dependencyBundleLoadResult.Bundle.GetAllAssetNames().ToList();

                    //Check if any assets have already been cached, but don't add unnecessary asset importsettings
                    var notLoadedAssets = assetNames.Where(item => LoadedAssets.All(entry => entry.Name != item))
                                                    .Where(item => !item.EndsWith("importsettings.asset", StringComparison.OrdinalIgnoreCase)).ToList();

                    var logBuilder = new StringBuilder();
                    notLoadedAssets.ForEach(path => logBuilder.AppendLine(path));

                    //Load Assets that we haven't loaded previously
                    foreach (var assetName in notLoadedAssets)
                    {
                        AssetEntry assetEntry = null;
                        var internalCoroutine = Branevia.Util.EventProxy.StartCoroutine(LoadAssetFromBundleAsync(assetName, dependencyBundleName, entry => assetEntry = entry,
                                                                          dependencyBundleLoadResult, false));
                        AddToRunningCoroutines(internalCoroutine);
                        yield return internalCoroutine;

                        // The entry set by the callback is added; its Asset may be null when the
                        // object failed to load.
                        dependencyAssets.Add(assetEntry);
                    }

                    //Retain the result of this bundle load by adding our assets. Don't unload bundle yet since
                    //the asset is handled by us.

                    RemoveBundleReference(dependencyBundleName, dependencyBundleLoadResult);
                }
            }

            if (callback != null)
            {
                callback(dependencyAssets);
            }
        }

        #endregion

        #region Synchronous Multi-Load
        /// <summary>
        /// Prefers a file in AssetBundlesDownloadPath and otherwise returns the streaming-assets
        /// path without checking it exists; for example, "ui" resolves to the download copy when
        /// present, else to streamingAssetsPath/ui.
        /// </summary>
        private string GetAssetBundleFullPath(string assetBundleName)
        {
            var path = Application.streamingAssetsPath;

            var assetBundlePath = Path.Combine(AssetBundlePaths.AssetBundlesDownloadPath, assetBundleName);
            if (!File.Exists(assetBundlePath))
            {
                //Load from streaming assets
                assetBundlePath = Path.Combine(path, assetBundleName);
            }

            return assetBundlePath;
        }

        private List<string> GetAllAssetBundlesFromPath(string path)
        {
            var adjustedPath = path.Replace("Assets/", string.Empty);
            var filePaths = new List<string>();

            var bundleFullPath = Path.Combine(AssetBundlePaths.AssetBundlesDownloadPath, adjustedPath);
            if (Directory.Exists(bundleFullPath))
            {
                var totalFiles = Directory.GetFiles((AssetBundlePaths.AssetBundlesDownloadPath + adjustedPath), "*", SearchOption.AllDirectories).Where(filePath => !filePath.Contains(".manifest")).Select(filePath => filePath.Replace("\\", "/")).ToList();
                filePaths = totalFiles.Select(filePath => filePath.Replace(AssetBundlePaths.AssetBundlesDownloadPath, string.Empty)).ToList();
            }

            var streamingAssetPath = Path.Combine(Application.streamingAssetsPath, adjustedPath);
            if (Directory.Exists(streamingAssetPath))
            {
                var totalFiles = Directory.GetFiles(streamingAssetPath, "*", SearchOption.AllDirectories).Where(filePath => !filePath.Contains(".meta")).Select(filePath => filePath.Replace("\\", "/")).ToList();
                var files = totalFiles.Select(filePath => filePath.Replace(Application.streamingAssetsPath, string.Empty)).ToList();
                filePaths = filePaths.Union(files).ToList();
            }

            return filePaths;
        }
        #endregion
        #region Asynchronous Multi-Load

        /// <summary>
        /// Loads every asset of one bundle in sequence and passes their objects to the callback in
        /// GetAllAssetNames order, each with a tracked reference. The bundle reference taken here
        /// is not released in this method, so the bundle stays in the request list until it is
        /// released or Reset runs.
        /// </summary>
        public IEnumerator LoadAllFromBundleAsync(string bundlePath, Action<UnityEngine.Object[]> callback)
        {
            AssetBundleLoadResult bundleLoadResult = null;
            var coroutine = Branevia.Util.EventProxy.StartCoroutine(LoadAssetBundleAsync(bundlePath, result => bundleLoadResult = result));
            AddToRunningCoroutines(coroutine);

            yield return coroutine;

            //Get all assets from the dependency bundle
            var assetNames = bundleLoadResult.Bundle.GetAllAssetNames().ToList();
            var loadedAssets = new List<UnityEngine.Object>();

            foreach (var assetName in assetNames)
            {
                var internalCoroutine = Branevia.Util.EventProxy.StartCoroutine(LoadAssetFromBundleAsync(assetName, bundlePath, entry => loadedAssets.Add(entry.Asset),
                                                                  bundleLoadResult, false));
                AddToRunningCoroutines(internalCoroutine);
                yield return internalCoroutine;
            }

            callback(loadedAssets.ToArray());
        }

        /// <summary>
        /// Example: "Assets/Resources/Cards" becomes "Resources/Cards" and matches bundle names
        /// that start with it, compared case-sensitively.
        /// </summary>
        private List<string> GetAllAssetBundlesNamesFromPath(string path)
        {
            //Path comes like 'Assets/Resources/Path'. Asset Bundles don't include 'Assets'
            path = path.Replace("Assets/", string.Empty);
            return GetAllAssetBundlesNames().Where(item => item.StartsWith(path)).ToList();
        }

        /// <summary>
        /// Treats each matching bundle as holding one asset named after it; for example, bundle
        /// "cards/ace" is loaded as "Assets/cards/ace.asset". Bundles are loaded one at a time, and
        /// all objects, null ones included, are passed to the callback.
        /// </summary>
        public IEnumerator LoadAllAsync(string path, Action<UnityEngine.Object[]> callback)
        {
            var filesPaths = GetAllAssetBundlesNamesFromPath(path);
            var loadedAssets = new List<UnityEngine.Object>();

            foreach (var filePath in filesPaths)
            {
                var coroutine = Branevia.Util.EventProxy.StartCoroutine(LoadAssetAsyncCoroutine("Assets/" + filePath + ".asset",
                                             loadedAsset => loadedAssets.Add(loadedAsset),
                                             filePath));
                AddToRunningCoroutines(coroutine);
                yield return coroutine;
            }

            callback(loadedAssets.ToArray());
        }

        #endregion

        /// <summary>
        /// Lazily evaluated over the live list, so the names reflect the entries present when it is
        /// enumerated.
        /// </summary>
        public IEnumerable<string> GetLoadedAssets()
        {
            return LoadedAssets.Select(entry => entry.Name);
        }

        /// <summary>
        /// Saves a level on the entries tracked now. Entries loaded later have no saved level and
        /// are destroyed by the next pop, so push and pop bracket temporary loads.
        /// </summary>
        public void PushAssetReferenceCounts()
        {
            foreach (var asset in LoadedAssets)
            {
                asset.PushState();
            }
        }

        /// <summary>
        /// Iterates a copy because PopState can destroy entries, removing them from LoadedAssets
        /// and cascading to their dependencies.
        /// </summary>
        public void PopAssetReferenceCounts()
        {
            var trackedAssets = LoadedAssets.ToList();
            foreach (var trackedAsset in trackedAssets)
            {
                trackedAsset.PopState(this);
            }
        }

        public void Reset()
        {
            Reset(false);
        }

        /// <summary>
        /// Stops recorded coroutines and forgets all bundle bookkeeping without touching asset
        /// entries. Unload(true) also destroys objects loaded from the bundles, while Unload(false)
        /// leaves them usable; the parameterless overload passes false.
        /// </summary>
        public void Reset(bool fullyUnloadBundles)
        {
            _runningCoroutines.RemoveAll(item => item == null);
            foreach (var coroutine in _runningCoroutines)
            {
                Branevia.Util.EventProxy.StopCoroutine(coroutine);
            }
            _loadingAssets.Clear();
            _loadingAssetBundles.Clear();
            _assetBundleRequests.Clear();
            _requestedAssetBundles.ForEach(i => i.Bundle.Unload(fullyUnloadBundles));
            _requestedAssetBundles.Clear();
            _assetBundleCache.Clear();
        }

        /// <summary>
        /// Reset(true) destroys bundle-loaded objects, then the entry list is cleared without
        /// running Destroy, so counts are discarded. Clearing the manifest makes a later load call
        /// initialize again.
        /// </summary>
        public void Dispose()
        {
            Reset(true);
            LoadedAssets.Clear();
            _assetBundleManifest = null;
            _assetFileManager = null;
        }
    }
}
