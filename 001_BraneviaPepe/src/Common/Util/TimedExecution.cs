/*
 * A repeating timer driven by EventProxy.OnUpdate. The factories are the only way to get an
 * instance: Create returns an idle timer, and StartNew also sets the delay and starts it. While
 * running, OnUpdate adds frame time and fires the callback each time the total passes the delay,
 * until Stop or Dispose. Each instance holds one callback, either plain or receiving the elapsed
 * seconds.
 */
using System;
using Branevia.Util;
using UnityEngine;

namespace Branevia.Pepe.Common.Util
{
    public class TimedExecution
    {
        private TimedExecution(Action<float> deltaCallback)
        {
            _deltaCallback = deltaCallback;

            IsRunning = false;
        }

        private TimedExecution(Action callback)
        {
            _callback = callback;

            IsRunning = false;
        }

        public bool IsRunning { get; private set; }

        public void SetDelay(float delayInSeconds)
        {
            _delayInSeconds = delayInSeconds;

            // Changing the delay restarts the current period, also on a running timer.
            Reset();
        }

        public void Start()
        {
            // The guard keeps OnUpdate from being added to the event twice.
            if (IsRunning)
            {
                return;
            }

            IsRunning = true;

            Reset();

            EventProxy.OnUpdate.AddListener(OnUpdate);
        }

        public void Stop()
        {
            if (IsRunning)
            {
                IsRunning = false;

                EventProxy.OnUpdate.RemoveListener(OnUpdate);
            }
        }

        public void Restart()
        {
            if (IsRunning)
            {
                Reset();
            }
            else
            {
                Start();
            }
        }

        private void Reset()
        {
            _counter = 0;
        }

        private void OnUpdate()
        {
            // Time.deltaTime follows Time.timeScale, so the timer stalls while the scale is zero.
            _counter += Time.deltaTime;

            if (_delayInSeconds < _counter)
            {
                var elapsedTime = _counter;

                // The overshoot carries into the next period, and at most one call happens per
                // frame. Example: with delay 1 and frames of 0.6 s, the second frame reaches 1.2,
                // fires with 1.2, and keeps 0.2.
                _counter -= _delayInSeconds;

                ExecuteCallback(elapsedTime);
            }
        }

        private void ExecuteCallback(float elapsedTime)
        {
            _callback?.Invoke();

            _deltaCallback?.Invoke(elapsedTime);
        }

        public void Dispose()
        {
            // After Dispose the callbacks are gone, so a later Start would count time but call
            // nothing.
            if (IsRunning)
            {
                Stop();
            }

            _deltaCallback = null;
            _callback = null;
        }

        public static TimedExecution Create(Action<float> callback)
        {
            return new TimedExecution(callback);
        }

        public static TimedExecution Create(Action callback)
        {
            return new TimedExecution(callback);
        }

        public static TimedExecution StartNew(Action<float> callback, float delayInSeconds)
        {
            // Create does not check the delay; only StartNew rejects a zero or negative delay,
            // logging a warning and returning null.
            if (!IsValidDelayInSeconds(delayInSeconds))
            {
                return null;
            }

            TimedExecution timer = Create(callback);

            timer.SetDelay(delayInSeconds);

            timer.Start();

            return timer;
        }

        public static TimedExecution StartNew(Action callback, float delayInSeconds)
        {
            if (!IsValidDelayInSeconds(delayInSeconds))
            {
                return null;
            }

            TimedExecution timer = Create(callback);

            timer.SetDelay(delayInSeconds);

            timer.Start();

            return timer;
        }

        private static bool IsValidDelayInSeconds(float delayInSeconds)
        {
            if (delayInSeconds <= 0)
            {
                Debug.LogWarningFormat("[TimedExecution::StartNew] Invalid 'delayInSeconds': {0}", delayInSeconds);

                return false;
            }

            return true;
        }

        private float _delayInSeconds;

        private float _counter;

        private Action<float> _deltaCallback;

        private Action _callback;
    }
}
