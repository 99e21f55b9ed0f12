/*
 * Builds one shared prank data provider from the static content system's stats and skill managers,
 * and caches it for all callers. GetFactory returns the cached provider, or tries to build it. If
 * either manager is not yet up to date, the build moves to a coroutine that checks once per frame,
 * so an early call can return null. After a provider is built, the factory listens for static
 * content updates and rebuilds it whenever a stats or skill manager is among those updated. A
 * small adapter exposes Unity's JsonUtility as the JSON parser the provider reads with.
 */
using System.Collections;

using Branevia.Pepe.Battle.DataImport;
using Branevia.Pepe.Battle.DataImport.Json;
using Branevia.Pepe.Common.FileManagement;
using Branevia.Pepe.Common.FileManagement.Prank.Skills;
using Branevia.Pepe.Common.FileManagement.Prank.Stats;
using Branevia.Util;

using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.DataImport
{
    public static class PrankDataProviderFactory
    {
        /// <summary>
        /// Becomes true once either the direct path or the coroutine has stored a provider; callers
        /// can poll this before calling GetFactory.
        /// </summary>
        public static bool IsInitialized => _dataProvider != null;
        
        /// <summary>
        /// A rebuild replaces this reference with a new provider rather than changing the existing
        /// one.
        /// </summary>
        private static IPrankDataProvider _dataProvider;
        /// <summary>
        /// Kept so that a second wait stops the first coroutine instead of running two in parallel.
        /// </summary>
        private static Coroutine _updateDataCoroutine;
        
        /// <summary>
        /// Starts loading early and discards the result; callers read the provider later through
        /// GetFactory.
        /// </summary>
        public static void Initialize()
        {
            GetFactory();
        }

        /// <summary>
        /// Returns null when the content managers were not ready, because the provider is then
        /// built later by LoadFactoryDataCR.
        /// </summary>
        public static IPrankDataProvider GetFactory()
        {
            if (_dataProvider != null)
            {
                return _dataProvider;
            }

            LoadFactoryData();

            return _dataProvider;
        }

        private static void LoadFactoryData()
        {
            var staticContentManager = PepeStaticContentManager.Instance;
            IPrankStatsContentManager statsManager = staticContentManager.GetManager<IPrankStatsContentManager>();
            IPrankSkillContentManager skillManager = staticContentManager.GetManager<IPrankSkillContentManager>();

            // Both managers must be current; a stale one defers the build, and any earlier
            // provider stays in place until the wait finishes.
            if (!statsManager.IsUpToDate || !skillManager.IsUpToDate)
            {
                WaitForData();
                return;
            }

            _dataProvider = CreateDataProvider(statsManager, skillManager);
            // Removing before adding means repeated rebuilds never stack a second copy of this
            // handler.
            staticContentManager.UpdateStaticContentFinished -= StaticContentUpdated;
            staticContentManager.UpdateStaticContentFinished += StaticContentUpdated;
        }

        /// <summary>
        /// Rebuilds at most once per event: the loop stops at the first updated manager that is a
        /// skill or stats manager.
        /// </summary>
        private static void StaticContentUpdated(object sender, UpdateStaticContentEventArgs e)
        {
            for (int i = 0; i < e.UpdatedContentManagers.Count; i++)
            {
                if (e.UpdatedContentManagers[i] is IPrankSkillContentManager || 
                    e.UpdatedContentManagers[i] is IPrankStatsContentManager)
                {
                    LoadFactoryData();
                    break;
                }
            }
        }

        /// <summary>
        /// A restart replaces any pending wait, so only the latest coroutine builds the provider.
        /// </summary>
        private static void WaitForData()
        {
            if (_updateDataCoroutine != null)
            {
                EventProxy.StopCoroutine(_updateDataCoroutine);
            }

            _updateDataCoroutine = EventProxy.StartCoroutine(LoadFactoryDataCR());
        }

        private static IEnumerator LoadFactoryDataCR()
        {
            var staticContentManager = PepeStaticContentManager.Instance;
            IPrankStatsContentManager statsManager = staticContentManager.GetManager<IPrankStatsContentManager>();
            IPrankSkillContentManager skillManager = staticContentManager.GetManager<IPrankSkillContentManager>();
            
            // Yields one frame per check until both managers report up to date.
            while (!statsManager.IsUpToDate || !skillManager.IsUpToDate)
            {
                yield return null;
            }

            _dataProvider = CreateDataProvider(statsManager, skillManager);
            staticContentManager.UpdateStaticContentFinished -= StaticContentUpdated;
            staticContentManager.UpdateStaticContentFinished += StaticContentUpdated;
        }

        /// <summary>
        /// Stats come from one fixed file name appended directly to the stats folder with no
        /// separator, so that folder string must already end in one; skill data is read from the
        /// whole skill content folder.
        /// </summary>
        private static IPrankDataProvider CreateDataProvider(IPrankStatsContentManager statsManager, IPrankSkillContentManager skillManager)
        {
            string statsPath = statsManager.ContentFolder + "temp_combat_attributes_v2.json";
            string activeSkillsPath = skillManager.ContentFolder;

            return new JsonPrankDataProvider(statsPath, activeSkillsPath, UnityJsonParserWrapper.Instance);
        }
    }

    /// <summary>
    /// Adapts Unity's JsonUtility to IJsonParser; CreateDataProvider passes the shared Instance to
    /// every provider it builds.
    /// </summary>
    public class UnityJsonParserWrapper : IJsonParser
    {
        public static readonly UnityJsonParserWrapper Instance = new UnityJsonParserWrapper();

        public UnityJsonParserWrapper()
        {

        }

        public T FromJson<T>(string json)
        {
            return JsonUtility.FromJson<T>(json);
        }
    }
}
