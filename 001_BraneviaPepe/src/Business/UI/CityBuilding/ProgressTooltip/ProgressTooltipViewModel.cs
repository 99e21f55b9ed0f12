/*
 * Shows a toast for goal or quest progress. Each TooltipItemMessage starts a coroutine that waits
 * for the animator and fills the title and the "current/total" text. For items still in progress
 * it animates the bar from 0 to the new fraction. It then hides the toast after a delay. The
 * animator's isEvent flag is raised when the item is the main HUD quest. The listener is added on
 * the first OnShow and removed in OnDestroy, and a running toast coroutine is stopped on hide.
 */
using System.Collections;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;
using Branevia.Pepe.Core.PepePlatform.Services.Queue;
using Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands;
using Branevia.Util;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CityBuilding.ProgressTooltip
{
    public class ProgressTooltipViewModel : ViewModel
    {
        public enum PopupState
        {
            InProgress,
            ReadyToClaim
        }

        public PropertyBinding<PopupState> ReadyToClaimBinding;
        public PropertyBinding<string> TitleBinding;
        public PropertyBinding<string> ProgressTextBinding;
        public PropertyBinding<float> ProgressFillBinding;

        [SerializeField] private Animator _animator = null;
        
        [SerializeField] private float _toastFilledDuration = 1.5f;
        [SerializeField] private float _progressFillDuration = 1.5f;

        private Coroutine _toastCoroutine = null;
        /// <summary>
        /// Keeps the listener from being added twice, however often the view is shown.
        /// </summary>
        private bool _initialized = false;

        public override void OnShow()
        {
            base.OnShow();

            if (!_initialized)
            {
                _initialized = true;
                MessageRouter.AddListener<TooltipItemMessage>(OnNewTooltipItem);
            }
        }

        public override void OnHide()
        {
            if (_toastCoroutine != null)
            {
                StopCoroutine(_toastCoroutine);
            }
        }

        /// <summary>
        /// Each call asks the resolved QueueService to try executing.
        /// </summary>
        public void OnAnimationStateOut()
        {
            ServiceFactory.Instance.Resolve<QueueService>().TryExecute();
        }

        private void OnDestroy()
        {
            MessageRouter.RemoveListener<TooltipItemMessage>(OnNewTooltipItem);
        }

        private void OnNewTooltipItem(TooltipItemMessage message)
        {
           // Every message starts a new coroutine and overwrites the stored handle, so only the
           // latest one can be stopped in OnHide.
           _toastCoroutine = EventProxy.StartCoroutine(WaitAnimatorAndShow(message.Item));
        }

        private IEnumerator WaitAnimatorAndShow(DailyGoalOrQuestInfo item)
        {
            yield return new WaitUntil(() => _animator.isInitialized);
            
            //When progress = 0, the toast tooltip isn't shown
            if (item.TotalProgress > 0)
            {
                var questOnHud = ServiceFactory.Instance.Resolve<DailyGoalsAndQuestsFacade>()
                    .GetMainHudQuest();
                bool isMainHudQuest = questOnHud != null && questOnHud.UniqueId == item.UniqueId;

                ReadyToClaimBinding.Value = item.State == EGoalQuestState.Claimable
                    ? PopupState.ReadyToClaim
                    : PopupState.InProgress;
                TitleBinding.Value = item.TitleText;
                // Example: CurrentProgress 3 and TotalProgress 4 give "3/4" here and 0.75 below;
                // the float cast keeps the division from truncating to 0.
                ProgressTextBinding.Value = string.Format("{0}/{1}", item.CurrentProgress, item.TotalProgress);
                float normalizedProgress = (float) item.CurrentProgress / item.TotalProgress;
                
                _animator.SetBool("isEvent", isMainHudQuest);
                _animator.SetBool("display", true);

                //Fill animation
                if (ReadyToClaimBinding.Value == PopupState.InProgress)
                {
                    // Claimable items skip the fill, so the bar keeps whatever value it last had.
                    yield return FillProgressBar(normalizedProgress);
                }
                
                yield return null;
                
                // Every shown toast is hidden _toastFilledDuration seconds after this point.
                yield return HideLater();
            }
        }

        private IEnumerator HideLater()
        {
            yield return new WaitForSeconds(_toastFilledDuration);
            _animator.SetBool("isEvent", false);
            _animator.SetBool("display", false);
        }

        private IEnumerator FillProgressBar(float normalizedProgress)
        {
            // The step is fixed from the frame time when the fill starts. With duration 1.5 and a
            // 1/60 s frame it is about 0.011, so the fill takes about 90 frames.
            float step = 1.0f / _progressFillDuration * Time.deltaTime;

            for(var t = 0f; t <  1f; t += step)
            {
                ProgressFillBinding.Value = Mathf.Lerp(0f, normalizedProgress, t);
                yield return null;
            }

            // The loop exits before t reaches 1, so the exact target is set here.
            ProgressFillBinding.Value = normalizedProgress;
        }

    }
}
