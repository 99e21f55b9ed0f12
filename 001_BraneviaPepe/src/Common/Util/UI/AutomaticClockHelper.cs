using System;
using Branevia.Pepe.Common.MVVM;
using Branevia.Util;
using UnityEngine;

namespace Branevia.Pepe.Common.Util.UI
{
    /// <summary>
    /// Counts a remaining time down in real time and writes it to a text property (through format,
    /// "Ends in {0}", when given) each time the shown text changes; at zero it stops and calls
    /// onEnded.
    /// </summary>
    public class AutomaticClockHelper : IDisposable
    {
        private readonly ViewModel.PropertyBinding<string> _text;
        private readonly Action _onEnded;
        private readonly string _format;
        private float _endTime;
        private bool _running;

        public AutomaticClockHelper(ViewModel.PropertyBinding<string> text, Action onEnded = null, string format = null)
        {
            _text = text;
            _onEnded = onEnded;
            _format = format;
        }

        public void SetRemainingTime(float seconds)
        {
            _endTime = Time.realtimeSinceStartup + seconds;
            Refresh();
        }

        /// <summary>
        /// Counts from the next frame on: a clock started with no time left ends there, not in the call, as its
        /// onEnded may start it again (TopLeaderboardEventsViewModel.SetupButton).
        /// </summary>
        public void Start()
        {
            if (!_running)
            {
                _running = true;
                EventProxy.OnUpdate.AddListener(Tick);
            }

            Refresh();
        }

        public void Stop()
        {
            if (_running)
            {
                _running = false;
                EventProxy.OnUpdate.RemoveListener(Tick);
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void Tick()
        {
            if (!_running)
            {
                return;
            }

            Refresh();
            if (Time.realtimeSinceStartup >= _endTime)
            {
                Stop();
                if (_onEnded != null)
                {
                    _onEnded();
                }
            }
        }

        private void Refresh()
        {
            string time = TimeFormat.FormatTime(Mathf.CeilToInt(Mathf.Max(0f, _endTime - Time.realtimeSinceStartup)));
            _text.Value = _format != null ? string.Format(_format, time) : time;
        }
    }
}
