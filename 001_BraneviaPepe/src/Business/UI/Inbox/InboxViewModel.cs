/*
 * Runs the inbox list screen. OnShow shows a loading state, binds an empty item list and requests
 * messages from the facade. OnHide empties the list, clears the selection and makes late replies
 * be dropped. When messages arrive they are sorted, the first is selected, and the list and an
 * unread-of-total counter are bound, with read and expiry events recounting the unread messages.
 * If the facade reports the feature unavailable, OnShow and OnHide do nothing past their base
 * calls.
 */
using System.Collections.Generic;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade.Inbox;
using Branevia.Pepe.Core.PepePlatform.Services.Inbox;
using Frictionless;

namespace Branevia.Pepe.Business.UI.Inbox
{
    public class InboxViewModel : ViewModel
    {
        // Loc Keys
        private const string _emptyLocKey = "empty_inbox";

        private const string _titleLocKey = "inbox_title";

        public PropertyBinding<object> InboxItems;

        public PropertyBinding<bool> Loading;
        public PropertyBinding<bool> IsEmpty;
        public PropertyBinding<string> InboxTitleText;
        public PropertyBinding<string> EmptyInboxText;
        public PropertyBinding<string> InboxCountText;

        /// <summary>
        /// _inboxCount is the total fixed when messages load, and _showingInbox is true between
        /// OnShow and OnHide and gates the message callback.
        /// </summary>
        private InboxFacade _inboxFacade;
        private List<InboxItem> _currentItems;
        private bool _initialized;
        private bool _showingInbox;
        private int _inboxCount;

        public override void OnShow()
        {
            base.OnShow();

            if (!_initialized)
            {
                _inboxFacade = ServiceFactory.Instance.Resolve<InboxFacade>();
                _initialized = true;
            }

            // Nothing is subscribed when the feature is unavailable, and OnHide skips
            // unsubscribing under the same check.
            if (!_inboxFacade.IsFeatureAvailable)
            {
                return;
            }

            if (_currentItems == null)
            {
                _currentItems = new List<InboxItem>();
            }

            // The title is localized once and then kept in the binding across shows.
            if (string.IsNullOrEmpty(InboxTitleText.Value))
            {
                InboxTitleText.Value = ServiceFactory.Instance.Resolve<LocalizationService>().GetLocalizedString(_titleLocKey);
            }

            IsEmpty.Value = false;
            Loading.Value = true;
            _showingInbox = true;
            InboxCountText.Value = string.Empty;

            InboxItems.Value = _currentItems;
            _inboxFacade.OnReadMessage += OnContainerUpdated;
            _inboxFacade.OnMessageExpired += OnContainerUpdated;
            _inboxFacade.GetMessages(OnGetInboxMessages);
        }

        public override void OnHide()
        {
            base.OnHide();

            if (!_inboxFacade.IsFeatureAvailable)
            {
                return;
            }

            _currentItems.Clear();
            InboxItems.Value = null;
            _inboxFacade.SelectMessage(null);
            _showingInbox = false;
            _inboxFacade.OnReadMessage -= OnContainerUpdated;
            _inboxFacade.OnMessageExpired -= OnContainerUpdated;
        }

        /// <summary>
        /// Only Unread is singled out: it goes before any other status, and all other statuses
        /// compare equal, which leaves the order to priority and arrival.
        /// </summary>
        private int CompareStatus(InboxItem x, InboxItem y)
        {
            if (x.MessageStatus == EInboxMessageStatus.Unread && y.MessageStatus == EInboxMessageStatus.Unread)
            {
                return 0;
            }

            if (x.MessageStatus == EInboxMessageStatus.Unread)
            {
                return -1;
            }

            if (y.MessageStatus == EInboxMessageStatus.Unread)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Higher Priority sorts first: priority 5 against 2 returns -1, which puts the 5 earlier.
        /// </summary>
        private int ComparePriority(InboxItem x, InboxItem y)
        {
            if (x.Priority == y.Priority)
            {
                return 0;
            }

            return x.Priority < y.Priority ? 1 : -1;
        }

        /// <summary>
        /// Newer arrivals sort first.
        /// </summary>
        private int CompareArrivalTime(InboxItem x, InboxItem y)
        {
            if (x.ArrivalTime == y.ArrivalTime)
            {
                return 0;
            }

            return x.ArrivalTime > y.ArrivalTime ? -1 : 1;
        }

        /// <summary>
        /// Example: an Unread item with priority 1 comes before a Read item with priority 9,
        /// because status is compared before priority. Two Read items of equal priority are ordered
        /// newest first.
        /// </summary>
        private int InboxItemComparison(InboxItem x, InboxItem y)
        {
            int result = CompareStatus(x, y);
            if (result != 0)
            {
                return result;
            }

            result = ComparePriority(x, y);
            if (result != 0)
            {
                return result;
            }

            return CompareArrivalTime(x, y);
        }

        private void OnContainerUpdated(InboxItem obj)
        {
            UpdateUnreadCountValue();
        }

        /// <summary>
        /// Example: 10 loaded messages with 3 Unread give "3/10". The total stays at the loaded
        /// count, and only the unread count changes.
        /// </summary>
        private void UpdateUnreadCountValue()
        {
            if (_currentItems == null || _currentItems.Count == 0)
            {
                InboxCountText.Value = string.Empty;
                return;
            }

            int count = 0;

            for (var i = 0; i < _currentItems.Count; i++)
            {
                if (_currentItems[i].MessageStatus == EInboxMessageStatus.Unread)
                {
                    count++;
                }
            }

            InboxCountText.Value = $"{count}/{_inboxCount}";
        }

        private void ActiveEmptyText()
        {
            // Localized only the first time, then kept in the binding.
            if (string.IsNullOrEmpty(EmptyInboxText.Value))
            {
                EmptyInboxText.Value = ServiceFactory.Instance.Resolve<LocalizationService>().GetLocalizedString(_emptyLocKey);
                InboxCountText.Value = string.Empty;
            }

            IsEmpty.Value = true;
        }

        private void OnGetInboxMessages(InboxContainer obj)
        {
            // A reply that arrives after OnHide is dropped, since the list has already been
            // cleared.
            if (!_showingInbox)
            {
                return;
            }

            Loading.Value = false;

            if (obj == null || obj.Items.Count == 0)
            {
                ActiveEmptyText();
                return;
            }

            IsEmpty.Value = false;
            _inboxCount = obj.Items.Count;
            // The list is sorted in place before the selection, so the selected item is the top of
            // the sorted order.
            obj.Items.Sort(InboxItemComparison);
            _inboxFacade.SelectMessage(obj.Items[0]);

            // Items are appended to the same list instance bound in OnShow, which OnHide empties.
            _currentItems.AddRange(obj.Items);
            UpdateUnreadCountValue();
            InboxItems.Value = _currentItems;
        }
    }
}
