/*
 * Fires the same serialized trigger on chosen defender-token animators or on every reward
 * animator, ignoring the call when the list is null and, for tokens, when the index is past the
 * end.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.GameModes.Campaign.Stage.Helper
{
    public class CampaignStageAnimationHelper:MonoBehaviour
    {
        [SerializeField] private List<Animator> _tazoAnimators;
        [SerializeField] private List<Animator> _rewardAnimators;
        [SerializeField] private string _animationTrigger = "unlock_now";

        public void TriggerTazoAnimation(int index)
        {
            if (_tazoAnimators == null || _tazoAnimators.Count <= index) return;
            _tazoAnimators[index].SetTrigger(_animationTrigger);
        }

        public void TriggerRewardAnimations()
        {
            if (_rewardAnimators == null) return;
            for (int i = 0; i < _rewardAnimators.Count; i++)
            {
                _rewardAnimators[i].SetTrigger(_animationTrigger);
            }
        }
    }
}
