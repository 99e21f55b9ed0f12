/*
 * Maps an integer notification value onto one of two badge objects. The claim badge shows for
 * Claimable. The text badge shows a count or a symbol for the other values from Notify to Unknown.
 * Any value outside that range, Empty included, hides both badges.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.NotificationBadges {
    public class NotificationBadgeBehaviour : MonoBehaviour {
        /// <summary>
        /// The values are ordered so that one range check from Notify to Unknown covers every
        /// visible badge. Empty sits just below that range and means no badge.
        /// </summary>
        public const int Unknown = 5;
        public const int Claimable = 4;
        public const int ThreePlus = 3;
        public const int Two = 2;
        public const int One = 1;
        public const int Notify = 0;
        public const int Empty = -1;

        [SerializeField, UsedImplicitly] private GameObject _claimNotificationBadge;
        [SerializeField, UsedImplicitly] private GameObject _textNotificationBadge;
        [SerializeField, UsedImplicitly] private Text _textNotificationField;
        
        
        public void SetBadge(int notificationValue) {
            if (notificationValue < Notify || notificationValue > Unknown) {
                _claimNotificationBadge.SetActive(false);
                _textNotificationBadge.SetActive(false);
                return;
            }

            // Exactly one badge is active for an in-range value. Example: 4 shows only the claim
            // badge, 3 shows the text badge with "3+", 5 falls to the default case and shows "?",
            // and -1 or 6 hide both.
            var isClaimable = notificationValue == Claimable;
            _claimNotificationBadge.SetActive(isClaimable);
            _textNotificationBadge.SetActive(!isClaimable);

            if (!isClaimable) {
                switch (notificationValue) {
                    case One:
                        _textNotificationField.text = "1";
                        break;
                    case Two:
                        _textNotificationField.text = "2";
                        break;
                    case ThreePlus:
                        _textNotificationField.text = "3+";
                        break;
                    case Notify:
                        _textNotificationField.text = "!";
                        break;
                    default:
                        _textNotificationField.text = "?";
                        break;
                }
            }
        }
    }
}
