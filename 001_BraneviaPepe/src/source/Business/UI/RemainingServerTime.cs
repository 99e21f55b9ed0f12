/*
 * Counts down to a server-supplied end time in milliseconds by converting it once into a local
 * realtime deadline. Tick recomputes RemainingSecs only after the scheduled next tick or when
 * forced. Regaining focus marks the deadline stale, so the next update resyncs against server
 * time.
 */
using System;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Common.Util;
using Branevia.Util;
using UnityEngine;

namespace Branevia.Pepe.source.Business.UI
{
    public class RemainingServerTime : IDisposable
    {
        private readonly GlobalTimeFacade _facade;
        private float _nextTick;
        private long _endTime;
        private float _relativeEndTime;
        private bool _updateRelativeTime;

        public float RemainingSecs { get; private set; }

        public RemainingServerTime(GlobalTimeFacade facade)
        {
            _facade = facade;
            EventProxy.OnApplicationHasFocus.AddListener(OnApplicationFocus);
        }

        private void UpdateTime()
        {
            if(_updateRelativeTime)
            {
                // The server-relative gap becomes a local deadline, e.g. an end 5000 ms past
                // server time gives now plus 5 seconds.
                _relativeEndTime = Time.realtimeSinceStartup + (_endTime - _facade.ServerTime()) / 1000f;
                _updateRelativeTime = false;
            }
            RemainingSecs = _relativeEndTime - Time.realtimeSinceStartup;

            var ceiledRemainingSecs = Mathf.CeilToInt(RemainingSecs);
            var relevantTimeToUpdate = TimeFormat.GetRelevantTimeToUpdate(ceiledRemainingSecs);
            // Keeps the step at one second or more.
            if(relevantTimeToUpdate < 1)
            {
                relevantTimeToUpdate = 1;
            }
            // Aligns the tick to when the ceiled count drops, e.g. 4.3 seconds left with step 1
            // gives now + 1 - 0.7, so it fires 0.3 seconds later.
            _nextTick  = Time.realtimeSinceStartup + relevantTimeToUpdate - (1 - (RemainingSecs - (int)RemainingSecs));
        }

        public void SetDateTimeReference(long dateTime)
        {
            _endTime = dateTime;
            _updateRelativeTime = true;
            UpdateTime();
        }

        public void Dispose()
        {
            EventProxy.OnApplicationHasFocus.RemoveListener(OnApplicationFocus);
        }

        ~RemainingServerTime()
        {
            Dispose();
        }

        private void OnApplicationFocus()
        {
            _updateRelativeTime = true;
            // The resync waits until a tick about a second after focus returns.
            _nextTick = Time.realtimeSinceStartup + 1;
        }

        public bool Tick(bool force = false)
        {
            if(!force && Time.realtimeSinceStartup <= _nextTick)
            {
                return false;
            }
            UpdateTime();
            return true;
        }
    }
}
