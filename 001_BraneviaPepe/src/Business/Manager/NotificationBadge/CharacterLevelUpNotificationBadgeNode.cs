/*
 * Computes a 0 or 1 level-up badge for one character: 1 when the character is unlocked, below its
 * max level, and the player owns at least one potion whose XP upgrade cost fits within current
 * gold. The constructor loads the potion game items, sorts them by experience points, and builds a
 * list of player inventory items that matches them by index, with every entry starting as null.
 * UpdateNode recomputes the value on each inventory change, resolving InventoryFacade through
 * ServiceFactory, and GetPlayerPotion fills the matching list lazily, one index at a time.
 */
using System;
using System.Collections.Generic;

using Branevia.DataStructures;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.Inventory;

using Frictionless;

using UnityEngine;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class CharacterLevelUpNotificationBadgeNode : NotificationBadgeNode
    {
        private readonly List<GIPotion> _giPotions;
        /// <summary>
        /// Matches _giPotions by index. A null entry means the item has not been fetched yet, or
        /// the last lookup returned null, so GetPlayerPotion queries the inventory again.
        /// </summary>
        private readonly List<PlayerItem> _playerPotions;
        private readonly CharacterDataInfo _characterDataInfo;
        
        public CharacterLevelUpNotificationBadgeNode(GameItemFacade gameItemFacade, CharacterDataInfo characterDataInfo) : base(characterDataInfo.GameItem.Id, false)
        {
            _isSummableNode = false;
            _characterDataInfo = characterDataInfo;
            
            _giPotions = new List<GIPotion>();
            gameItemFacade.GetGameItemsByTypeNonAlloc(_giPotions);
            // Sorts in ascending order, so the loop below tests the smallest potion first. For
            // example, potions of 100, 500 and 1000 XP are checked in that order.
            _giPotions.Sort((x, y) => x.ExperiencePoints.CompareTo(y.ExperiencePoints));
            
            _playerPotions = new List<PlayerItem>(_giPotions.Count);
            
            // Filling the list with nulls makes every index valid, because GetPlayerPotion only
            // writes by index and never adds.
            for (int i = 0; i < _giPotions.Count; i++)
            {
                _playerPotions.Add(null);
            }
            
            UpdateNotificationValue();
        }

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
            UpdateNotificationValue();
        }

        private void UpdateNotificationValue()
        {
            // Locked characters get no badge and skip the inventory lookups. So do characters at
            // or above CharacterMaxLevel, such as Level 30 with a max of 30.
            if (!_characterDataInfo.Unlocked || _characterDataInfo.CharacterMaxLevel <= _characterDataInfo.Level)
            {
                _notificationValue = 0;
                return;
            }
            
            var inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
            int playerGold = inventoryFacade.Currency.Gold;
            
            // Iterate from lowest upgrade quantity to highest, if we find one we can use, we are done.
            bool canUpgrade = false;
            for (int i = 0; i < _giPotions.Count; i++)
            {
                GIPotion giPotion = _giPotions[i];
                PlayerItem playerPotion = GetPlayerPotion(i);
                
                // A potion counts only if the player owns a positive quantity of it and the cost
                // of upgrading by its XP is no more than the gold read above.
                if (playerPotion != null && playerPotion.Quantity > 0 && _characterDataInfo.GetCostForXpUpgrade(giPotion.ExperiencePoints) <= playerGold)
                {
                    canUpgrade = true;
                    break;
                }
            }
            
            _notificationValue = canUpgrade ? 1 : 0;
        }

        private PlayerItem GetPlayerPotion(int index)
        {
            // Once an entry is non-null, it is returned as is on later calls without asking the
            // inventory again.
            if (_playerPotions[index] == null)
            {
                InventoryFacade inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
                _playerPotions[index] = inventoryFacade.GetItem(_giPotions[index].Id);
            }

            return _playerPotions[index];
        }
    }
}
