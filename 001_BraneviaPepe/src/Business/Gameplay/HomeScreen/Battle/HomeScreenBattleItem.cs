/*
 * Shows the player's league on the home screen battle item: a shield model built from a
 * league-specific prefab, and a trophy bar whose material fade tracks progress toward the next
 * league. Initialize resolves the leaderboard facade and subscribes to promotion and demotion
 * messages. Entering the home screen either refreshes the bar from the cached league or starts a
 * coroutine that waits for the leaderboard, requests the player's rank and passes the result to
 * UpdateObject. UpdateObject is the shared path for the rank callback and both league messages. It
 * drives the shield loader, whose load callback swaps in the new shield.
 */
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.Leaderboards;
using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;
using Branevia.UI.Base;
using Frictionless;
using System.Collections;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen.Battle
{
    public class HomeScreenBattleItem : BaseHomeScreenItem
    {
        private LeaderboardFacade _leaderboardFacade;

        [SerializeField]
        private MeshRenderer _trophyBar;
        [SerializeField]
        private Transform _shieldAnchor;
        /// <summary>
        /// The shield on display; OnAnimationReplaceShieldTrigger destroys it and promotes
        /// _nextLeagueShield in its place.
        /// </summary>
        private GameObject _currentLeagueShield;
        /// <summary>
        /// Holds a freshly instantiated shield until the swap, and is null between swaps.
        /// </summary>
        private GameObject _nextLeagueShield;
        private Animator _animator;

        private LeaderboardLeagueInfo _currentLeague;
        private BundleAssetContainer<GameObject> _shieldAssetLoader;
        /// <summary>
        /// Trophy count recorded on disable; InitializeLeaderboardAndAssets compares it to decide
        /// whether the league must be requested again.
        /// </summary>
        private int _lastTrophyAmount;
        /// <summary>
        /// Set once a rank request has been issued; after that, entering the home screen only
        /// refreshes the trophy bar.
        /// </summary>
        private bool _leaderboardInitialized;

        public override void Initialize()
        {
            _leaderboardFacade = ServiceFactory.Instance.Resolve<LeaderboardFacade>();
            _animator = GetComponent<Animator>();
            Branevia.Messaging.MessageRouter.AddListener<LeaguePromotionMessage>(OnLeaguePromotionCallback);
            Branevia.Messaging.MessageRouter.AddListener<LeagueDemotionMessage>(OnLeagueDemotionCallback);
        }

        protected override void OnEnterHomeScreen()
        {
            if (!_isUnlocked)
                return;

            // Once initialized, the cached league is reused and only the bar is recomputed against
            // the current trophy count.
            if (_leaderboardInitialized)
            {
                UpdateTrophyBar(_currentLeague);
            }
            else
            {
                // Stopping first keeps at most one initialization coroutine running when the
                // screen is entered repeatedly.
                StopAllCoroutines();
                StartCoroutine(InitializeLeaderboardAndAssets());
            }
        }

        protected override void OnBeforeLeaveHomeScreen()
        {
            //Do not reset animation here, set a trigger can be transformed into a bool.
        }

        private IEnumerator InitializeLeaderboardAndAssets()
        {
            // Rank and league lookups go through the facade, so nothing proceeds until it reports
            // Initialized.
            yield return new WaitUntil(() => { return _leaderboardFacade.Initialized; });

            // The rank is requested only when no league is known yet or the trophy count changed
            // since the last disable; otherwise the flag stays false and the next entry runs this
            // coroutine again.
            if (_currentLeague == null || ServiceFactory.Instance.Resolve<InventoryFacade>().Currency.Trophy != _lastTrophyAmount)
            {
                _leaderboardFacade.GetLeagueRankInfo(null, OnGetMyLeagueCallback);

                // UpdateObject calls into the loader and creates it when it does not exist yet.
                // Here it is created only if no earlier callback or league message has made one.
                if (_shieldAssetLoader == null)
                {
                    _shieldAssetLoader = new BundleAssetContainer<GameObject>();
                    _shieldAssetLoader.OnAssetLoaded = OnShieldLoaded;
                }
                _leaderboardInitialized = true;
            }
        }

        private void OnDisable()
        {
            // Both the service and its Currency are checked before reading, so a disable without
            // inventory data leaves _lastTrophyAmount unchanged.
            if (!ServiceFactory.Instance.HasInstance<InventoryFacade>())
                return;

            var inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
            if (inventoryFacade.Currency == null)
                return;

            _lastTrophyAmount = inventoryFacade.Currency.Trophy;
        }

        private void OnDestroy()
        {
            Branevia.Messaging.MessageRouter.RemoveListener<LeaguePromotionMessage>(OnLeaguePromotionCallback);
            Branevia.Messaging.MessageRouter.RemoveListener<LeagueDemotionMessage>(OnLeagueDemotionCallback);

            // Releases the loaded shield prefab asset held by the loader.
            if (_shieldAssetLoader != null)
            {
                _shieldAssetLoader.Unload();
                _shieldAssetLoader = null;
            }
        }

        private void OnGetMyLeagueCallback(LeaderboardRankingInfo rankingInfo)
        {
            // Turns the reported league index into league info and runs the same update as a
            // promotion or demotion.
            UpdateObject(_leaderboardFacade.GetLeagueByIndex(rankingInfo.LeagueIndex));
        }

        private void OnLeaguePromotionCallback(LeaguePromotionMessage message)
        {
            // League messages are ignored while the item is locked.
            if (_isUnlocked)
                UpdateObject(message.Info);
        }

        private void OnLeagueDemotionCallback(LeagueDemotionMessage message)
        {
            if (_isUnlocked)
                UpdateObject(message.Info);
        }

        private void UpdateObject(LeaderboardLeagueInfo leagueInfo)
        {
            UpdateTrophyBar(leagueInfo);

            _currentLeague = leagueInfo;

            // The prefab name is the lowercased text before the first underscore of the league's
            // localization key; a key "SILVER_LEAGUE" gives
            // Assets/UI/Prefabs/Home/league/silver.prefab.
            string[] splittedLeagueName = leagueInfo.LeagueNameLocalizationKey.Split(new char[] { '_' });
            string leagueName = splittedLeagueName.Length > 0 ? splittedLeagueName[0].ToLower() : string.Empty;
            string uipath = string.Format("{0}/{1}.prefab", "Assets/UI/Prefabs/Home/league", leagueName);

            if (_shieldAssetLoader == null)
            {
                _shieldAssetLoader = new BundleAssetContainer<GameObject>();
                _shieldAssetLoader.OnAssetLoaded = OnShieldLoaded;
            }

            // Staying in the same league reloads nothing, so the shown shield is kept.
            if (_shieldAssetLoader.CurrentAssetPath == uipath)
                return;

            _shieldAssetLoader.Load(uipath);
        }

        private void OnShieldLoaded(GameObject shieldPrefab)
        {
            if (shieldPrefab == null)
            {
                Debug.LogErrorFormat("[HomeScreenBattleItem] Couldn't load league shield asset.");          
                return;
            }

            // Parented under the anchor as the next shield, while the current one stays until the
            // swap.
            _nextLeagueShield = GameObject.Instantiate(shieldPrefab, _shieldAnchor);

            // When active, the leagueUp trigger is set on the animator; when inactive, the old
            // shield is replaced at once.
            if (isActiveAndEnabled)
            {
                _animator.SetTrigger("leagueUp");
            }
            else
            {
                OnAnimationReplaceShieldTrigger();
            }
        }

        private void OnAnimationReplaceShieldTrigger()
        {
            GameObject.Destroy(_currentLeagueShield);
            _currentLeagueShield = _nextLeagueShield;
            _nextLeagueShield = null;
        }

        private void UpdateTrophyBar(LeaderboardLeagueInfo currentLeague)
        {
            // Without a bar renderer or a known league there is nothing to fill.
            if (_trophyBar == null || currentLeague == null)
                return;

            var nextLeague = _leaderboardFacade.GetLeague(currentLeague.NextLeagueId);
            float fadeFactor = 0.0f;

            // With no next league the fade stays 0.
            if (nextLeague != null)
            {
                int currentTrophyAmount = ServiceFactory.Instance.Resolve<InventoryFacade>().Currency.Trophy;

                int totalDeltaTrophies = nextLeague.MinRankTrophies - currentLeague.MinRankTrophies;
                int currentDeltaTrophies = currentTrophyAmount - currentLeague.MinRankTrophies;

                // This is the fraction of the way from the current league's minimum to the next
                // league's minimum. Minimums of 1000 and 1500 with 1200 trophies give 200 / 500 =
                // 0.4.
                fadeFactor = (float)currentDeltaTrophies / (float)totalDeltaTrophies;
            }

            const int maxFade = 250;
            // Scaled by 250 and truncated to an integer: 0.4 gives 100, which is written to the
            // material's _Fade property.
            int fade = (int)(fadeFactor * maxFade);
            _trophyBar.material.SetFloat("_Fade", fade);
        }
    }
}
