/*
 * Home screen battle slot that unlocks only once the player has both the leaderboard and the
 * competitive-play features. IsUnlocked returns at once when both cached flags are set, and
 * otherwise queries the inventory again. While the slot is still locked on entering the home
 * screen, it listens for feature-unlock messages, which set the flags one at a time. A click moves
 * the UI to the PRIZE_BATTLE state only when the slot is unlocked.
 */
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.UI.Base;
using Frictionless;
using Branevia.Messaging;
using Branevia.Util;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen.Battle
{
    public class HomeScreenBattleSlot : BaseHomeScreenSlot
    {
        /// <summary>
        /// Resolves the inventory facade on the first use of Value rather than at construction.
        /// </summary>
        private LazyObject<InventoryFacade> _lazyInventoryFacade = new LazyObject<InventoryFacade>(ServiceFactory.Instance.Resolve<InventoryFacade>);

        private bool _hasCompetitiveFeature;
        private bool _hasLeaderboardFeature;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            MessageRouter.RemoveListener<FeatureUnlockedMessage>(OnFeatureUnlockedCallback);
        }

        public override bool IsUnlocked()
        {
            var isUnlocked = _hasLeaderboardFeature && _hasCompetitiveFeature;
            if (isUnlocked)
                return true;

            return CheckForFeatureUnlock();
        }

        private bool CheckForFeatureUnlock()
        {
            _hasLeaderboardFeature = _lazyInventoryFacade.Value.IsPlayerFeatureAvailable(PlayerFeatureType.Leaderboards);
            _hasCompetitiveFeature = _lazyInventoryFacade.Value.IsPlayerFeatureAvailable(PlayerFeatureType.CompetitivePlay);
            return _hasCompetitiveFeature && _hasLeaderboardFeature;
        }

        protected override void OnEnterHomeScreen()
        {
            base.OnEnterHomeScreen();

            if (IsUnlocked())
                return;

            if (!CheckForFeatureUnlock())
                MessageRouter.AddListener<FeatureUnlockedMessage>(OnFeatureUnlockedCallback);
        }

        private void OnFeatureUnlockedCallback(FeatureUnlockedMessage obj)
        {
            // Each message sets at most one flag; the slot counts as unlocked only after both
            // unlocker items have arrived or the inventory reports both features.
            if (obj.Feature == EPlayerItemType.CompetitivePlayUnlocker)
            {
                _hasCompetitiveFeature = true;
            }

            if (obj.Feature == EPlayerItemType.LeaderboardUnlocker)
            {
                _hasLeaderboardFeature = true;
            }
        }

        protected override void DoClick()
        {
            base.DoClick();

            if (IsUnlocked())
            {
                UIManager.Instance.ChangeState("PRIZE_BATTLE");
            }
        }
    }
}
