/*
 * Displays one reward tooltip balloon and places it above or below a reward rect. SetupTooltip
 * fills the bound texts and visibility flags, then picks the side from the hint; with Auto it
 * chooses by the reward's world height. Show activates the object and sets ShowTooltip. Hide
 * clears ShowTooltip and delays the recycle callback until an out_up or out_down animator state
 * exits or the object is disabled, and _isHiding makes the callback run once. LateUpdate keeps the
 * balloon within TooltipAreaRect horizontally while it is shown.
 */
using Branevia.Animation;
using Branevia.Pepe.Common.MVVM;
using Branevia.Util;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Rewards
{
    public class RewardTooltipViewModel : ViewModel, IAnimatorStateExitHandler
    {
        /// <summary>
        /// The Has* flags are set in SetupTooltip from whether the matching text is non-empty.
        /// </summary>
        public PropertyBinding<string> TitleText;
        public PropertyBinding<string> DescriptionText;
        public PropertyBinding<bool> HasRemainingText;
        public PropertyBinding<string> RemainingText;
        public PropertyBinding<bool> HasAmountText;
        public PropertyBinding<string> AmountText;
        public PropertyBinding<bool> HasTagsText;
        public PropertyBinding<string> TagsText;
        public PropertyBinding<bool> IsBottomTooltip;
        public PropertyBinding<bool> ShowTooltip;
        public PropertyBinding<float> TooltipBalloonYPivot;
        public PropertyBinding<Vector2> TooltipBalloonLocalPosition;
        /// <summary>
        /// BalloonRect is shifted horizontally to stay within the world corners of TooltipAreaRect.
        /// </summary>
        public RectTransform BalloonRect;
        public RectTransform TooltipAreaRect;
        
        /// <summary>
        /// Lazy reference to the rect transform of this object
        /// </summary>
        private readonly LazyObject<RectTransform> _rect;

        /// <summary>
        /// Reused buffer for GetWorldCorners, which fills it as bottom-left, top-left, top-right,
        /// bottom-right.
        /// </summary>
        private readonly Vector3[] _corners;

        /// <summary>
        /// The area corners are read once, on the first horizontal adjustment, and then reused.
        /// </summary>
        private Vector3[] _tooltipAreaCorners;

        /// <summary>
        /// Callback stored by Hide and invoked once the hide completes.
        /// </summary>
        private RecycleTooltipDelegate _recycleDelegate;

        /// <summary>
        /// True from Hide until the recycle callback runs; OnStateExit or OnDisable, whichever sees
        /// it first, clears it, so the callback fires once.
        /// </summary>
        private bool _isHiding;


        public RewardTooltipViewModel()
        {
            _rect = new LazyObject<RectTransform>(GetComponent<RectTransform>);
            _corners = new Vector3[4];
        }

        public void SetupTooltip(RectTransform rewardRect, string title, string subtitle, string amount, string topDescription, string botDescription, ETooltipPositionHint positionHint)
        {
            TitleText.Value = title;
            RemainingText.Value = subtitle;
            AmountText.Value = amount;
            TagsText.Value = topDescription;
            DescriptionText.Value = botDescription;
            HasRemainingText.Value = !string.IsNullOrEmpty(RemainingText.Value);
            HasAmountText.Value = !string.IsNullOrEmpty(AmountText.Value);
            HasTagsText.Value = !string.IsNullOrEmpty(TagsText.Value);
            TooltipBalloonLocalPosition.Value = Vector2.zero;

            switch (positionHint)
            {
                case ETooltipPositionHint.Bottom:
                    SetupBottomTooltip(rewardRect);
                    break;

                case ETooltipPositionHint.Top:
                    SetupTopTooltip(rewardRect);
                    break;

                case ETooltipPositionHint.Auto:
                    ETooltipPositionHint position = CalculateTooltipPosition(rewardRect);
                    if (position == ETooltipPositionHint.Bottom)
                    {
                        SetupBottomTooltip(rewardRect);
                    }
                    else
                    {
                        SetupTopTooltip(rewardRect);
                    }
                    break;

                default:
                    // Any enum value other than Bottom, Top or Auto throws.
                    throw new System.ArgumentOutOfRangeException("positionHint", positionHint, null);
            }
        }

        private ETooltipPositionHint CalculateTooltipPosition(RectTransform rect)
        {
            // position to be set automatically
            rect.GetWorldCorners(_corners);

            // The bottom y plus the top y is twice the vertical center, so its sign tells whether
            // the reward's center is above world y 0. If it is above, the tooltip goes below the
            // reward: bottom 2 and top 6 sum to 8, which gives Bottom.
            float y = _corners[1].y + _corners[0].y;
            
            return y > 0 ? ETooltipPositionHint.Bottom : ETooltipPositionHint.Top;
        }

        private void OnDisable()
        {
            // Being disabled in the middle of a hide completes the hide, so a tooltip deactivated
            // before its out state exits is still recycled.
            if (_isHiding)
            {
                _isHiding = false;

                if (_recycleDelegate != null)
                {
                    _recycleDelegate(this);
                }
            }
        }

        private void SetupBottomTooltip(RectTransform rewardRect)
        {
            IsBottomTooltip.Value = true;
            TooltipBalloonYPivot.Value = 1.0f;
            TooltipBalloonLocalPosition.Value = Vector2.zero;

            rewardRect.GetWorldCorners(_corners);
            // The height is bottom minus top, so it is negative: bottom 2 and top 6 give -4, and
            // the tooltip is placed 2 below the reward's pivot.
            float height = _corners[0].y - _corners[1].y;
            var position = rewardRect.position;
            position.y += height / 2f;
            _rect.Value.position = position;
        }

        private void SetupTopTooltip(RectTransform rewardRect)
        {
            IsBottomTooltip.Value = false;
            TooltipBalloonYPivot.Value = 0f;
            TooltipBalloonLocalPosition.Value = Vector2.zero;

            rewardRect.GetWorldCorners(_corners);
            float height = _corners[0].y - _corners[1].y;
            var position = rewardRect.position;
            // Subtracting the negative height moves the tooltip up by half the reward's height; z
            // keeps the tooltip's own depth.
            position.y -= height / 2f;
            position.z = _rect.Value.position.z;
            _rect.Value.position = position;

            // Only the top placement adjusts right away; LateUpdate adjusts either placement while
            // the tooltip is shown.
            AdjustTooltipHorizontaly();

        }

        private void AdjustTooltipHorizontaly()
        {
            if (_tooltipAreaCorners == null)
            {
                _tooltipAreaCorners = new Vector3[4];
                TooltipAreaRect.GetWorldCorners(_tooltipAreaCorners);
            }

            BalloonRect.GetWorldCorners(_corners);
            // A positive leftDiff means the balloon's left edge lies outside the area, so the
            // balloon moves right by that amount: area left -5 and balloon left -7 shift it by 2.
            // A negative rightDiff pulls it left in the same way. If the balloon is wider than the
            // area, the right-side shift is applied last.
            float leftDiff = _tooltipAreaCorners[0].x - _corners[0].x;
            var position = BalloonRect.position;
            if (leftDiff >= 0)
            {
                position.x += leftDiff;
            }

            float rightDiff = _tooltipAreaCorners[3].x - _corners[3].x;
            if (rightDiff <= 0)
            {
                position.x += rightDiff;
            }

            BalloonRect.position = position;
        }

        public void Show()
        {
            gameObject.SetActive(true);
            ShowTooltip.Value = true;
        }

        public void Hide(RecycleTooltipDelegate recycleDelegate)
        {
            // When the tooltip is inactive there is no animation to wait for, so the callback runs
            // at once.
            if (gameObject.activeInHierarchy)
            {
                _recycleDelegate = recycleDelegate;
                _isHiding = true;
                ShowTooltip.Value = false;
            }
            else
            {
                if (recycleDelegate != null)
                {
                    recycleDelegate(this);
                }
            }
        }

        /// <summary>
        /// Re-clamps every frame while shown, so the balloon stays inside the area after it moves
        /// or resizes.
        /// </summary>
        private void LateUpdate()
        {
            if (ShowTooltip.Value)
            {
                AdjustTooltipHorizontaly();
            }
        }

        /// <summary>
        /// Only the out_up and out_down states end a hide; any other state exit is ignored.
        /// </summary>
        public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (stateInfo.IsName("out_up") ||
                stateInfo.IsName("out_down"))
            {
                if (_isHiding)
                {
                    _isHiding = false;

                    if (_recycleDelegate != null)
                    {
                        _recycleDelegate(this);
                    }
                }
            }
        }
    }

}
