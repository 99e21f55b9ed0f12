/*
 * Shows a bound text string and raises OnShowFinished, passing itself, when its animator enters a
 * state named End.
 */
using System;
using Branevia.Animation;
using Branevia.Pepe.Common.MVVM;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.NewPrank.TextFeedback {
    public class PrankTextFeedback : ViewModel, IAnimatorStateEnterHandler {
        public PropertyBinding<string> TextFeedback;

        public event Action<PrankTextFeedback> OnShowFinished;

        public void SetFeedback(string feedback) {
            TextFeedback.Value = feedback;
        }

        public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            if (OnShowFinished != null && stateInfo.IsName("End")) {
                OnShowFinished(this);
            }
        }
    }
}
