using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.CharacterTasks;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.Inbox;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    /// <summary>
    /// Holds the tree of notification badges, keeps it up to date with the player's inventory, and
    /// answers how many notifications a node shows. Ids of auto-reset badges the player has seen
    /// are kept between sessions.
    /// </summary>
    public class NotificationBadgeManager
    {
        private const string SavedStateKey = "notification_badge_seen";

        public static NotificationBadgeManager Instance { get; private set; }

        private readonly RootNotificationBadgeNode _root;
        private readonly IPlayerInventory _inventory;
        private static HashSet<string> _seen;
        private readonly List<NotificationBadgeNode> _nodes = new List<NotificationBadgeNode>();

        private NotificationBadgeManager(CharacterTaskSystem characterTaskSystem, BuildingFacade buildingFacade, GameItemFacade gameItemFacade,
                                         CharacterFacade characterFacade, DailyGoalsAndQuestsFacade dailyGoalsAndQuestsFacade,
                                         InventoryFacade inventoryFacade, BankFacade bankFacade)
        {
            _root = new RootNotificationBadgeNode(characterTaskSystem, buildingFacade, gameItemFacade, characterFacade, dailyGoalsAndQuestsFacade, inventoryFacade, bankFacade);

            _inventory = ServiceFactory.Instance.Resolve<ClientServices>().Get<IPlayerInventory>();
            var all = _inventory.GetAllItems();
            _root.UpdateStructure(all.Items ?? new List<PlayerItem>(), all.RemovedItemIds ?? new List<string>());
            _inventory.InventoryListeners += OnInventoryItemsMessage;
        }

        /// <summary>
        /// The ids of the auto-reset badges the player has seen, for the nodes that start inactive.
        /// </summary>
        internal static HashSet<string> LoadSeenBadges()
        {
            if (_seen == null)
            {
                var saved = PlayerPrefs.GetString(SavedStateKey, string.Empty);
                _seen = new HashSet<string>(saved.Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries));
            }

            return _seen;
        }

        public static void Initialize(CharacterTaskSystem characterTaskSystem, BuildingFacade buildingFacade, GameItemFacade gameItemFacade,
                                      CharacterFacade characterFacade, DailyGoalsAndQuestsFacade dailyGoalsAndQuestsFacade,
                                      InventoryFacade inventoryFacade, BankFacade bankFacade, InboxFacade inboxFacade)
        {
            Reset();
            Instance = new NotificationBadgeManager(characterTaskSystem, buildingFacade, gameItemFacade, characterFacade, dailyGoalsAndQuestsFacade, inventoryFacade, bankFacade);
            // The inbox's messages, which its badge counts as they come.
            inboxFacade.GetMessages(null);
        }

        public static void Reset()
        {
            _seen = null;
            if (Instance != null)
            {
                Instance._inventory.InventoryListeners -= Instance.OnInventoryItemsMessage;
                Instance = null;
            }
        }

        /// <summary>
        /// The first node of type T with the given id (any id when null), or null.
        /// </summary>
        public T GetNode<T>(string nodeId = null) where T : NotificationBadgeNode
        {
            _nodes.Clear();
            _nodes.Add(_root);
            _root.GetChildren(_nodes);
            for (int i = 0; i < _nodes.Count; i++)
            {
                var node = _nodes[i] as T;
                if (node != null && (nodeId == null || node.NodeId == nodeId))
                {
                    return node;
                }
            }

            return null;
        }

        /// <summary>
        /// How many notifications the node shows; 0 when there is no such node. With markAsSeen an
        /// auto-reset node is switched off after this read, and stays off in later sessions.
        /// </summary>
        public int GetNotificationValue<T>(string nodeId = null, bool markAsSeen = false) where T : NotificationBadgeNode
        {
            var node = GetNode<T>(nodeId);
            if (node == null)
            {
                return 0;
            }

            int value = node.GetNotificationValue();
            if (markAsSeen && node.AutoReset && node.Active)
            {
                node.Active = false;
                if (node.NodeId != null && LoadSeenBadges().Add(node.NodeId))
                {
                    SaveSeen();
                }
            }

            return value;
        }

        private void OnInventoryItemsMessage(InventoryItemsMessage message)
        {
            _root.UpdateStructure(message.Items ?? new List<PlayerItem>(), message.RemovedItemIds ?? new List<string>());
        }

        private void SaveSeen()
        {
            PlayerPrefs.SetString(SavedStateKey, string.Join("\n", _seen));
            PlayerPrefs.Save();
        }
    }
}
