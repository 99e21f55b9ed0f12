/*
 * Fires a trigger on each listed animator in turn, one every _interval seconds. It then waits
 * until _intervalForFullCycle seconds have passed since the cycle began and starts over from the
 * first animator.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Misc.AnimationHelpers
{
    public class TriggerAnimatorListInterval : MonoBehaviour
    {
        [SerializeField] private string _trigger;
        [SerializeField] private List<Animator> _animatorList = new List<Animator>();
        [SerializeField] private float _interval = 0.3f;
        [SerializeField] private float _intervalForFullCycle = 5;
        
        private float _timerCycle = 0f;
        private float _timerInterval = 0f;
        private int _counterInterval = 0;
        
        private void Update()
        {
            _timerCycle += Time.deltaTime;
            if (_timerCycle > _intervalForFullCycle)
            {
                _timerCycle = 0f;
                _timerInterval = 0f;
                _counterInterval = 0;
            }
            _timerInterval += Time.deltaTime;
            // Example with the defaults and three animators: triggers fire at about 0.3, 0.6 and
            // 0.9 s, then nothing until the cycle resets after 5 s.
            if (_timerInterval < _interval)
            {
                return;
            }

            if (_counterInterval >= _animatorList.Count)
            {
                return;
            }

            PlayAnimator(_counterInterval);
            _timerInterval = 0f;
            _counterInterval++;
        }

        private void PlayAnimator(int index)
        {
            // Inactive animators are skipped but still use up their time slot.
            if (_animatorList[index].gameObject.activeInHierarchy)
            {
                _animatorList[index].SetTrigger(_trigger);
            }
        }
    }
}
