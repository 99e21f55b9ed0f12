/*
 * Feeds the top-bar inbox button. When the inbox feature is available, it shows the inbox badge
 * count as either a rewards badge or a messages badge, depending on whether any inbox message is
 * claimable. OnShow reads the feature flag, refreshes the badges and subscribes to the inbox badge
 * node's change event. OnHide unsubscribes, gated on the same flag.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade.Inbox;
using Branevia.UI.Base;
using Frictionless;

namespace Branevia.Pepe.Business.UI.TopBar
{
    public class TopSettingsMailViewModel : ViewModel
    {
        public PropertyBinding<IEnumerable<string>> InboxNotificationMessages;
        public PropertyBinding<IEnumerable<string>> InboxNotificationRewards;
        public PropertyBinding<bool> InboxEnabled;

        /// <summary>
        /// Looked up lazily on the first show with the feature on, then cached for later shows.
        /// </summary>
        private InboxNotificationBadgeNode _inboxNode;

        /// <summary>
        /// Called when the corresponding UIView is shown
        /// </summary>
        public override void OnShow()
        {
            base.OnShow();

            InboxEnabled.Value = ServiceFactory.Instance.Resolve<InboxFacade>().IsFeatureAvailable;

            // With the feature off, the badges are left untouched and no subscription is made.
            if (!InboxEnabled.Value)
            {
                return;
            }

            
            UpdateInboxNotification();

            if (_inboxNode == null)
            {
                _inboxNode = NotificationBadgeManager.Instance.GetNode<InboxNotificationBadgeNode>();
            }

            // GetNode may give null, in which case the badges are set once and not refreshed on
            // changes.
            if (_inboxNode != null)
            {
                _inboxNode.OnChanged += UpdateInboxNotification;
            }
        }

        /// <summary>
        /// Called when the corresponding UIView is hidden
        /// </summary>
        public override void OnHide()
        {
            base.OnHide();
            
            // Mirrors OnShow, which subscribes only when the flag was true.
            if (!InboxEnabled.Value)
            {
                return;
            }

            if (_inboxNode != null)
            {
                _inboxNode.OnChanged -= UpdateInboxNotification;
            }
        }

        private void UpdateInboxNotification()
        {
            // Example: a count of 3 with claimable messages sets the rewards badge to Format(3)
            // and clears the messages badge; without claimable messages it is the reverse. At most
            // one badge is ever non-null.
            var count = NotificationBadgeManager.Instance.GetNotificationValue<InboxNotificationBadgeNode>();
            if (count > 0)
            {
                var values = InGameNotificationUtils.Format(count);
                var hasClaimableMessages = ServiceFactory.Instance.Resolve<InboxFacade>().HasClaimableMessages();
                InboxNotificationRewards.Value = hasClaimableMessages ? values : null;
                InboxNotificationMessages.Value = !hasClaimableMessages ? values : null;
            }
            else
            {
                InboxNotificationRewards.Value = null;
                InboxNotificationMessages.Value = null;
            }
        }

        /// <summary>
        /// Called when used taps on the UI button
        /// </summary>
        public void GoToInbox()
        {
            PepeUIManager.Instance.ChangeState(PepeUIManager.INBOX);
        }
    }
}
