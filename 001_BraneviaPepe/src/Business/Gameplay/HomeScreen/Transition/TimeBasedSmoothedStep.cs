/*
 * Eases a value from start to end over a set number of seconds using Time.time and
 * Mathf.SmoothStep, which clamps progress to 0..1. With 2 seconds, 1 second after SetValue
 * progress is 0.5, giving the midpoint. A default instance has a zero ratio, so it stays at its
 * start value and never finishes.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen.Transition
{
    public struct TimeBasedSmoothedStep
    {
        private float _initialTime;
        private float _initialValue;
        private float _finalValue;
        private float _timeRatio;

        private float CurrentTime => (Time.time - _initialTime) * _timeRatio;

        public float GetValue()
        {
            return Mathf.SmoothStep(_initialValue, _finalValue, CurrentTime);
        }

        public bool Finished()
        {
            return CurrentTime >= 1.0f;
        }

        public void SetValue(float initial, float final, float seconds)
        {
            _initialTime = Time.time;
            _initialValue = initial;
            _finalValue = final;
            // Zero or negative durations fall back to one second rather than dividing by zero.
            _timeRatio = seconds > 0 ? 1 / seconds : 1;
        }
    }
}
