/*
 * Represents one selectable title in the titles list. SetData checks the item when its id matches
 * the account's current title, and pressing it broadcasts ChangePlayerTitleMessage. Every shown
 * item listens for that message to update its own check mark. The badge shows this title's
 * notification count.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Business.Manager.NotificationBadge.PlayerProfile;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using System.Collections.Generic;

namespace Branevia.Pepe.Business.UI.PlayerProfile
{
	public class PlayerTitleItemViewModel : global::Branevia.Pepe.Business.UI.PlayerProfile.BaseProfileViewModel
	{
		public PropertyBinding<bool> IsChecked = new PropertyBinding<bool>(false);
		public PropertyBinding<string> Text = new PropertyBinding<string>(null);
		public PropertyBinding<IEnumerable<string>> Notification = new PropertyBinding<IEnumerable<string>>(null);

		private string _titleId;

		public override void SetData(object data)
		{
			base.SetData(data);
			var titleData = data as GIPlayerTitle;
			if (titleData != null)
			{
				string selectedTitleId = AccountSystem.Instance.TitleId;
				// An account with no title leaves every item unchecked.
				IsChecked.Value = !string.IsNullOrEmpty(selectedTitleId) && titleData.Id == selectedTitleId;
				Text.Value = titleData.Title;
				_titleId = titleData.Id;
			}
		}

		public override void OnShow()
		{
			base.OnShow();
			MessageRouter.AddListener<ChangePlayerTitleMessage>(OnChangePlayerTitle);
			UpdateNotification();
		}

		public override void OnHide()
		{
			base.OnHide();
			MessageRouter.RemoveListener<ChangePlayerTitleMessage>(OnChangePlayerTitle);
		}

		public void OnItemPressed()
		{
			// Pressing the checked item sends an empty id, which deselects it; otherwise this
			// item's id is sent.
			var titleId = IsChecked.Value ? string.Empty : _titleId;
			MessageRouter.RaiseMessage(new ChangePlayerTitleMessage(titleId));
		}

		private void OnChangePlayerTitle(ChangePlayerTitleMessage message)
		{
			// Each item compares its own id, so this item is checked only when the message names
			// it.
			IsChecked.Value = _titleId == message.TitleId;
		}
		
		private void UpdateNotification()
		{
			int titleNotification = NotificationBadgeManager.Instance.GetNotificationValue<PlayerTitleItemNotificationBadgeNode>(_titleId, false);
			Notification.Value = InGameNotificationUtils.FormatSingle(titleNotification);
		}
	}
}
