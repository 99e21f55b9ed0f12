/*
 * Abstract client sub-service contract for defense battle logs: a subclass fetches the player's
 * defense log list and claims a defender reward for one entry, reporting each result
 * asynchronously through the matching callback delegate declared here.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.BattleLog;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.UI.BattleLog.Model;
using Pepe.Client.Services.Common.Model.Response;

namespace Branevia.Pepe.Core.PepePlatform
{
    public abstract class IBattleLog : IClientSubService
    {
        #region Delegate

        public delegate void ClaimRewardCallback(PlayerItemCompetitivePlayDefenseLog defenseLog);

        public delegate void ListDefenseLogCallback(List<DefenseLogItemModel> defenseLogList);

        #endregion

        #region Constructor

        protected IBattleLog(ClientServices pParent) : base(pParent)
        {
        }

        #endregion

        #region Request

        /// <summary>
        /// The callback receives the same defense log that was passed in, so the caller can tell
        /// which entry was claimed.
        /// </summary>
        public abstract void ClaimDefenderReward(PlayerItemCompetitivePlayDefenseLog defenseLog, ClaimRewardCallback callback);

        public abstract void ListDefenseLogs(ListDefenseLogCallback callback);

        #endregion
    }
}
