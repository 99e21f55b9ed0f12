/*
 * Battle-log service that does no work locally. The constructor hands the parent services object
 * to the base class, Initialize only marks the service initialized, and ClaimDefenderReward has an
 * empty body, so its callback is not invoked.
 */
using System;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using UnityEngine;
using ResponseError = Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors.ResponseError;

namespace Branevia.Pepe.Core.PepePlatform
{
    public class BattleLogLocal : IBattleLog
    {
        #region Constructors
        public BattleLogLocal(ClientServices pParent):
            base(pParent)
        {
        }
        #endregion

        #region Public Methods
        public override void Initialize()
        {
            Initialized = true;
        }

        public override void ClaimDefenderReward(PlayerItemDefenseLog defenseLog, Action<PlayerItemDefenseLog> callback)
        {

        }
        #endregion
    }
}
