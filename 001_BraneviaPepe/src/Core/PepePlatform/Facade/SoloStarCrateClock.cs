/*
 * Runs one countdown coroutine at a time on EventProxy against a fixed end time on the real-time
 * clock. Each pass recomputes the time left from that end time, so the text stays right even if a
 * wait runs long.
 */
using System;
using System.Collections;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.Util;
using Branevia.Util;
using Frictionless;
using UnityEngine;
using static Branevia.Pepe.Common.MVVM.ViewModel;

namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    /// <summary>
    /// Counts down to the solo star crate's next reset: writes the time left into a text binding
    /// once a second and calls back when it reaches zero. DisposeClock stops it.
    /// </summary>
    public class SoloStarCrateClock
    {
        private Coroutine _coroutine;

        public void SetResetTimeAndStart(PropertyBinding<string> timer, Action onEnded)
        {
            // Stops any earlier countdown so only one runs.
            DisposeClock();

            var info = ServiceFactory.Instance.Resolve<SoloStarCrateFacade>().CurrentSoloStarCrateInfo;
            // With no crate info the time is 0 and the countdown ends on its first pass.
            float seconds = info != null ? info.GetTimeToResetSoloStarCrateInSeconds() : 0f;
            _coroutine = EventProxy.StartCoroutine(CountDown(timer, Time.realtimeSinceStartup + seconds, onEnded));
        }

        public void DisposeClock()
        {
            if (_coroutine != null)
            {
                EventProxy.StopCoroutine(_coroutine);
                _coroutine = null;
            }
        }

        private IEnumerator CountDown(PropertyBinding<string> timer, float endTime, Action onEnded)
        {
            var localization = ServiceFactory.Instance.Resolve<LocalizationService>();
            float left;
            while ((left = endTime - Time.realtimeSinceStartup) > 0f)
            {
                timer.Value = TimeFormat.FormatTime(left, localization);
                // Waits at most the time left, e.g. 2.4 s left gives waits of 1, 1 and 0.4 s.
                yield return new WaitForSeconds(Mathf.Min(1f, left));
            }

            timer.Value = TimeFormat.FormatTime(0, localization);
            _coroutine = null;
            if (onEnded != null)
            {
                onEnded();
            }
        }
    }
}
