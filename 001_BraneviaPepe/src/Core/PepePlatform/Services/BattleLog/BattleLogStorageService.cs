/*
 * Holds one shared list of defense log items, created on first access to Instance, so every caller
 * reads and changes the same list.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.UI.BattleLog.Model;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.BattleLog{
    public class BattleLogStorageService
    {
        
        private BattleLogStorageService()
        {
            if (_instance != null)
            {
                Debug.LogError("Only one instance of the BattleLogStorageService is allowed.");
                return;
            }
            DefenseLogList = new List<DefenseLogItemModel>();
            
        }

        /// <summary>
        /// Readonly fixes only the reference, so callers can still add and remove items.
        /// </summary>
        public readonly List<DefenseLogItemModel> DefenseLogList;

        private static BattleLogStorageService _instance;

        /// <summary>
        /// The first read builds and stores the instance, and later reads return it.
        /// </summary>
        public static BattleLogStorageService Instance => _instance ?? (_instance = new BattleLogStorageService());
    }

    
}
