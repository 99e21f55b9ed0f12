/*
 * Base of a badge tree in which each node either holds its own count or sums its children's
 * counts. UpdateStructure refreshes a node and then its subtree top-down, and GetNotificationValue
 * reads counts bottom-up. GetChildren and GetInactiveNodesNonAlloc walk the tree recursively to
 * collect nodes into caller-supplied lists. Subclasses set _notificationValue in UpdateNode and
 * add their children in their constructors.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;

namespace Branevia.Pepe.Business.Manager.NotificationBadge.Base
{
    public abstract class NotificationBadgeNode
    {
        /// <summary>
        /// Set by the constructor; nothing in this class reads it.
        /// </summary>
        public long ExpireTime = 0;
        /// <summary>
        /// An inactive node reports 0 for itself and for its whole subtree.
        /// </summary>
        public bool Active = false;

        /// <summary>
        /// When true, any positive count is reduced to 1.
        /// </summary>
        protected bool _isFilterNode = false;
        /// <summary>
        /// Read only when the node has no children; once a node has children, this value is
        /// ignored.
        /// </summary>
        protected int _notificationValue = 0;
        protected abstract void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds);
        protected readonly LinkedList<NotificationBadgeNode> _children = new LinkedList<NotificationBadgeNode>();
        /// <summary>
        /// A child with this set to false is left out of its parent's sum.
        /// </summary>
        protected bool _isSummableNode = true;

        /// <summary>
        /// Active is set to true here, whatever the field initializer says.
        /// </summary>
        protected NotificationBadgeNode(string nodeId = null, bool autoReset = false, long expireTime = 0)
        {
            NodeId = nodeId;
            Active = true;
            AutoReset = autoReset;
            ExpireTime = expireTime;
        }

        public string NodeId { get; private set; }
        public bool AutoReset { get; private set; }

        /// <summary>
        /// The parent is updated before its children, so children added by a parent's UpdateNode
        /// are refreshed in the same pass.
        /// </summary>
        public void UpdateStructure(List<PlayerItem> newItems, List<string> removedItemIds)
        {
            UpdateNode(newItems, removedItemIds);

            foreach (var child in _children)
            {
                child.UpdateStructure(newItems, removedItemIds);
            }
        }

        public void AddChild(NotificationBadgeNode notificationBadge)
        {
            _children.AddLast(notificationBadge);
        }

        /// <summary>
        /// Appends all descendants, not only direct children: each node's direct children go in
        /// before their subtrees. The list is not cleared first.
        /// </summary>
        public void GetChildren(List<NotificationBadgeNode> badgeNodeList)
        {
            badgeNodeList.AddRange(_children);

            foreach (var badgeNode in _children)
            {
                badgeNode.GetChildren(badgeNodeList);
            }
        }

        /// <summary>
        /// For example, a filter node whose leaf children hold 2 and 3 returns 1, while an ordinary
        /// node returns 5.
        /// </summary>
        public int GetNotificationValue()
        {
            if (!Active)
            {
                return 0;
            }

            var numberOfNotifications = 0;

            // A leaf's own value and a child sum are never combined.
            if (_children.Count > 0)
            {
                var sum = 0;

                foreach (var child in _children)
                {
                    if (child._isSummableNode)
                    {
                        sum += child.GetNotificationValue();
                    }
                }

                numberOfNotifications = sum;
            }
            else
            {
                numberOfNotifications = _notificationValue;
            }

            if (_isFilterNode)
            {
                numberOfNotifications = (numberOfNotifications > 0) ? 1: 0;
            }

            return numberOfNotifications;
        }

        /// <summary>
        /// Adds inactive descendants that have a nonzero own value and AutoReset set. The descent
        /// does not go below an inactive node, and the node the call starts from is not checked.
        /// </summary>
        public void GetInactiveNodesNonAlloc(List<NotificationBadgeNode> cache)
        {
            foreach (var child in _children)
            {
                if (child.Active)
                {
                    child.GetInactiveNodesNonAlloc(cache);
                    continue;
                }

                if (child._notificationValue != 0 && child.AutoReset)
                {
                    cache.Add(child);
                }
            }
        }
    }
}
