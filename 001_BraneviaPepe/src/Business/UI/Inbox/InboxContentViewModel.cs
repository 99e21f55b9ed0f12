/*
 * Shows the inbox message that the facade reports as selected. OnShow fetches it and subscribes to
 * selection and expiry events, and OnHide unsubscribes and blanks the panel. UpdateData puts each
 * message into one of three layouts: deep link first, then rewards, then plain text. Each layout
 * sets which bound flags, images and reward lists the view displays. Select claims rewards through
 * the facade behind a loading blocker, or else opens the message's deep link. A successful claim
 * opens either a crate popup or a rewards popup, and both claim outcomes remove the blocker.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Manager.DeepLink;
using Branevia.Pepe.Business.UI.Bank;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.Inbox;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.Inbox;
using Frictionless;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Branevia.Pepe.Business.UI.Inbox
{
    public class InboxContentViewModel : ViewModel
    {
        public PropertyBinding<string> BodyText;

        public PropertyBinding<string> ImageBundlePath;
        public PropertyBinding<string> FooterText;
        public PropertyBinding<bool> HasRewards;
        public PropertyBinding<bool> HasPromoImage;
        public PropertyBinding<bool> ShowFooter;
        public PropertyBinding<bool> ShowFooterButton;
        public PropertyBinding<IEnumerable<GIItemDropEntity>> ClaimableItems;

        /// <summary>
        /// GetMessageFooterText picks one of these four values by message status and writes it to
        /// FooterText unchanged.
        /// </summary>
        [Header("Localization Keys")]
        public string ClaimButtonLocalizationKey = "CLAIM";

        public string GoButtonLocalizationKey = "GO";
        public string PrizeClaimedTextLocalizationKey = "Prize Claimed!";
        public string ExpiredTextLocalizationKey = "expired_message_loc_key";

        /// <summary>
        /// _inboxFacade is resolved on the first OnShow and then kept; _inboxItem is the message on
        /// display and is null when nothing is selected.
        /// </summary>
        private InboxFacade _inboxFacade;
        private InboxItem _inboxItem;
        /// <summary>
        /// Resolved only the first time a claim without a crate succeeds.
        /// </summary>
        private RewardPopupFacade _rewardPopupFacade;

        private enum EInboxMessageContentType
        {
            Deeplink,
            Reward,
            TextOnly
        }

        /// <summary>
        /// The current selection is read before subscribing, so the panel fills at once instead of
        /// waiting for the next selection event. Each OnShow adds the handlers that OnHide removes,
        /// so the two calls must alternate.
        /// </summary>
        public override void OnShow()
        {
            base.OnShow();
            if (_inboxFacade == null)
            {
                _inboxFacade = ServiceFactory.Instance.Resolve<InboxFacade>();
            }
            _inboxItem = _inboxFacade.GetSelectedMessage();
            UpdateData();
            _inboxFacade.OnSelectedMessage += OnSelectedMessageInbox;
            _inboxFacade.OnMessageExpired += OnInboxMessageExpired;
        }

        public override void OnHide()
        {
            base.OnHide();
            _inboxFacade.OnSelectedMessage -= OnSelectedMessageInbox;
            _inboxFacade.OnMessageExpired -= OnInboxMessageExpired;
            ClearContent();
        }

        /// <summary>
        /// A null item (no selection) blanks the panel. Footer text and body are set for every
        /// layout, and the switch fills the rest by content type.
        /// </summary>
        private void UpdateData()
        {
            if (_inboxItem == null)
            {
                ClearContent();

                return;
            }

            FooterText.Value = GetMessageFooterText();
            BodyText.Value = _inboxItem.FormattedBodyText;

            switch (GetMessageContentType())
            {
                case EInboxMessageContentType.Deeplink:
                    UpdateDeeplinkMessageContent();
                    break;
                case EInboxMessageContentType.Reward:
                    UpdateRewardMessageContent();
                    break;
                case EInboxMessageContentType.TextOnly:
                    UpdateTextOnlyMessageContent();
                    break;
            }
        }

        /// <summary>
        /// The order settles overlaps: a message with both a deep link and claimable items is laid
        /// out as a deep link message, and one with neither is text only.
        /// </summary>
        private EInboxMessageContentType GetMessageContentType()
        {
            if (!string.IsNullOrEmpty(_inboxItem.DeepLinkPath))
            {
                return EInboxMessageContentType.Deeplink;
            }

            if (_inboxItem.ClaimableItems.Count > 0)
            {
                return EInboxMessageContentType.Reward;
            }

            return EInboxMessageContentType.TextOnly;
        }

        /// <summary>
        /// Claimed and Expired messages keep their footer text but get no button.
        /// </summary>
        private bool CanShowFooterButton()
        {
            return _inboxItem.MessageStatus == EInboxMessageStatus.Read ||
                   _inboxItem.MessageStatus == EInboxMessageStatus.Unread;
        }

        /// <summary>
        /// HasPromoImage is true only for a non-empty image path, and the claimable list is bound
        /// so the view can show each reward.
        /// </summary>
        private void UpdateRewardMessageContent()
        {
            HasRewards.Value = true;
            HasPromoImage.Value = !string.IsNullOrEmpty(_inboxItem.ImageBundlePath);
            ShowFooter.Value = true;
            ShowFooterButton.Value = CanShowFooterButton();
            ImageBundlePath.Value = _inboxItem.ImageBundlePath;
            ClaimableItems.Value = _inboxItem.ClaimableItems;
        }

        private void UpdateDeeplinkMessageContent()
        {
            ShowFooter.Value = true;
            ShowFooterButton.Value = CanShowFooterButton();
            HasRewards.Value = false;
            // Clears any reward list left over from a reward message shown before.
            ClaimableItems.Value = null;
            HasPromoImage.Value = !string.IsNullOrEmpty(_inboxItem.ImageBundlePath);
            ImageBundlePath.Value = _inboxItem.ImageBundlePath;
        }

        /// <summary>
        /// The footer is hidden, so the text set by UpdateData is not displayed. ShowFooterButton
        /// and ClaimableItems keep their previous values.
        /// </summary>
        private void UpdateTextOnlyMessageContent()
        {
            ShowFooter.Value = false;
            HasRewards.Value = false;
            HasPromoImage.Value = !string.IsNullOrEmpty(_inboxItem.ImageBundlePath);
            ImageBundlePath.Value = _inboxItem.ImageBundlePath;
        }

        /// <summary>
        /// Only the body text and the three visibility flags are reset; the image path, footer text
        /// and claimable list keep their last values behind flags that are off.
        /// </summary>
        private void ClearContent()
        {
            BodyText.Value = string.Empty;
            ShowFooter.Value = false;
            HasPromoImage.Value = false;
            HasRewards.Value = false;
        }

        /// <summary>
        /// Example: an Unread message with an empty DeepLinkPath gives ClaimButtonLocalizationKey,
        /// and the same message with a link gives GoButtonLocalizationKey. Any status not listed
        /// gives an empty string.
        /// </summary>
        private string GetMessageFooterText()
        {
            switch (_inboxItem.MessageStatus)
            {
                case EInboxMessageStatus.Read:
                case EInboxMessageStatus.Unread:
                    return string.IsNullOrEmpty(_inboxItem.DeepLinkPath) ? ClaimButtonLocalizationKey : GoButtonLocalizationKey;
                case EInboxMessageStatus.Claimed:
                    return PrizeClaimedTextLocalizationKey;
                case EInboxMessageStatus.Expired:
                    return ExpiredTextLocalizationKey;
            }

            return string.Empty;
        }

        /// <summary>
        /// A null message from the facade ends in ClearContent through UpdateData.
        /// </summary>
        private void OnSelectedMessageInbox(InboxItem message)
        {
            _inboxItem = message;
            UpdateData();
        }

        /// <summary>
        /// Expiry of any message other than the one on display is ignored. Only the footer changes:
        /// the button is hidden and the footer text is recomputed from the new status, while the
        /// body and layout stay as they were.
        /// </summary>
        private void OnInboxMessageExpired(InboxItem message)
        {
            if (_inboxItem == null || _inboxItem.Id != message.Id)
            {
                return;
            }

            _inboxItem = message;
            ShowFooterButton.Value = false;
            FooterText.Value = GetMessageFooterText();
        }

        /// <summary>
        /// Rewards are checked before the deep link, the reverse of GetMessageContentType's order.
        /// A message carrying both is therefore claimed here although it is laid out as a deep link
        /// message. With neither, nothing happens.
        /// </summary>
        public void Select()
        {
            if (_inboxItem == null)
            {
                Debug.LogWarning("[InboxContentViewModel::Select] '_inboxItem' is null!");
                return;
            }

            if (_inboxItem.ClaimableItems != null && _inboxItem.ClaimableItems.Count > 0)
            {
                // The loading blocker is shown before the request and removed in both claim
                // callbacks.
                BlockUI();
                _inboxFacade.Claim(_inboxItem, OnClaimMessageRewardsSuccess, OnClaimMessageRewardsError);
                return;
            }

            if (!string.IsNullOrEmpty(_inboxItem.DeepLinkPath))
            {
                DeepLinkManager.Instance.OpenUri(_inboxItem.DeepLinkPath);
            }
        }

        /// <summary>
        /// On failure the panel is redrawn from _inboxItem and the blocker removed, with no popup.
        /// </summary>
        private void OnClaimMessageRewardsError()
        {
            UpdateData();
            UnblockUI();
        }

        /// <summary>
        /// UpdateData runs first so the panel reflects _inboxItem's current state before any popup
        /// opens.
        /// </summary>
        private void OnClaimMessageRewardsSuccess(List<GIItemDropEntity> giItemDropEntities)
        {
            UpdateData();
            if (_inboxItem.CrateReward != null)
            {
                // CrateUiState is set before ChangeState so the crate state is in place when the
                // popup opens, and the dropped items go to it as its Rewards.
                UiFlowFacade uiFlowFacade = ServiceFactory.Instance.Resolve<UiFlowFacade>();
                uiFlowFacade.CrateUiState = UiStateHelper.CratePopup;
                Branevia.UI.Base.UIManager.Instance.ChangeState("CRATES_POPUP", false, new OpenCrateContextData
                {
                    CrateItem = _inboxItem.CrateReward,
                    IsOpening = true,
                    Rewards = giItemDropEntities
                });
            }
            else
            {
                if (_rewardPopupFacade == null)
                {
                    _rewardPopupFacade = ServiceFactory.Instance.Resolve<RewardPopupFacade>();
                }

                // The rewards popup gets the message title, the dropped items and the message Id.
                _rewardPopupFacade.ShowStoreRewardsPopup(_inboxItem.FormattedTitleText, giItemDropEntities, _inboxItem.Id);
            }

            UnblockUI();
        }

        /// <summary>
        /// BlockUI enters the BLOCKER_LOADING state, and UnblockUI disables the blocker loading
        /// layer.
        /// </summary>
        private void BlockUI()
        {
            Branevia.UI.Base.UIManager.Instance.ChangeState("BLOCKER_LOADING");
        }

        private void UnblockUI()
        {
            Branevia.UI.Base.UIManager.Instance.DisableLayer(UILayerConstants.BLOCKER_LOADING_LAYER);
        }
    }
}
