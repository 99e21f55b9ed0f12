/*
 * Bank card view model for a matchmaking opponent. SetData ignores anything but a
 * MatchmakingEntry, OnShow fills the cost, trophy and opponent bindings, and pressing the name
 * opens the player profile.
 */
using UnityEngine;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;
using Branevia.Pepe.Core.PepePlatform.Model;
using Branevia.UI.Base;
using Frictionless;

namespace Branevia.Pepe.Business.UI.Bank
{
    public class PrizeBattleItemViewModel : BankViewModel
    {
        public PropertyBinding<int> AttackEnergyCost;
        public PropertyBinding<Color> AttackEnergyColor;
        public PropertyBinding<int> EnemyTrophy;
        public PropertyBinding<int> MaxTrophiesRewarded;
        public PropertyBinding<bool> ShowRefreshCost;

        private int _battleCostQuantity;

        private MatchmakingEntry _datasource;

        /// <summary>
        /// Set after the first OnShow, so the battle cost is read from the config only once per
        /// instance.
        /// </summary>
        private bool _ready;

        public override void OnInfoButtonClick()
        {
            InfoButtonFacade infoButtonFacade = ServiceFactory.Instance.Resolve<InfoButtonFacade>();
            infoButtonFacade.ShowInfoPopup(_selectedOpponent);
        }

        public override void SetData(object data)
        {
            // Data that is not an entry returns before the base sees it, so the previous entry is
            // kept.
            if(!(data is MatchmakingEntry))
            {
                return;
            }

            base.SetData(data);

            _datasource = (MatchmakingEntry)data;
        }

        public override void OnShow()
        {
            base.OnShow();

            if (!_ready)
            {
                _battleCostQuantity = _matchMakingFacade.BattleConfig.BattleCostQuantity;
                AttackEnergyCost.Value = _battleCostQuantity;
                // The refresh cost is shown only for a positive cost; a cost of 0 hides it.
                ShowRefreshCost.Value = _battleCostQuantity > 0;
                _ready = true;
            }

            if(_datasource != null)
            {
                MaxTrophiesRewarded.Value = _datasource.MaxTrophiesRewarded;
                RevengeOpponentName.Value = _datasource.Name;
                RevengeOpponentLevel.Value = _datasource.Level;
                EnemyTrophy.Value = _datasource.Trophies;
                UpdateData();
            }
        }

        public override void OnPlayerNamePressed()
        {
            // Bots are passed to the PLAYER_PROFILE state as the whole entry, and real players by
            // id only.
            if(_datasource.IsBot)
            {
                UIManager.Instance.ChangeState("PLAYER_PROFILE", _datasource);
            }
            else
            {
                UIManager.Instance.ChangeState("PLAYER_PROFILE", _datasource.PlayerId);
            }
        }
    }
}
