/*
 * Supplies server time in milliseconds. It reads the platform's server time value and adds the
 * unscaled seconds counted locally since that value last changed. Initialize hooks Update into the
 * per-frame event and Dispose unhooks it, while AfterInitialize sends the initialization timing to
 * analytics. When the service value changes, Update resets the local counter and raises the update
 * event with the size of the change.
 */
using System;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Util;
using Pepe.Client.Services;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.GlobalTime
{
    public class GlobalTimeOnline : IGlobalTime
    {
        private const float _updateDelay = 300.0F;
        private long _serverDifference;
        /// <summary>
        /// The service value already announced through the update event. ServerTime compares
        /// against it to decide whether to add the local counter.
        /// </summary>
        private long _lastDiff;

        // Local integrated delta. Used for "fake" server
        // time updates between synchronizations.
        private double _localDeltaCounter;
        private DateTime _analyticsGetServerTimeRequestStart;
        /// <summary>
        /// Time spent inside Initialize itself, sent to analytics in AfterInitialize.
        /// </summary>
        private TimeSpan _initializeTime;
        #region LIFE CYCLE
        public GlobalTimeOnline(ClientServices pParent) : base(pParent)
        { }

        public override void Dispose()
        {
            EventProxy.OnUpdate.RemoveListener(Update);
        }

        public override void Initialize()
        {
            var _initializeStart = DateTime.Now;
            _localDeltaCounter = 0.0F;
            EventProxy.OnUpdate.AddListener(Update);
            Status = EStatus.Ready;
            AnalyticsInitSuccess = true;
            AnalyticsInitComplete = true;
            _initializeTime = DateTime.Now - _initializeStart;
        }

        public override void AfterInitialize()
        {
            AnalyticsManager.Instance.AddGoalInitialization(AnalyticsInitSuccess, (long)_initializeTime.TotalMilliseconds, DateTime.Now.Millisecond);
        }

        private void Update()
        {
            // Refreshes _serverDifference first, so the comparison below sees this frame's service
            // value.
            ServerTime();

            _localDeltaCounter += Time.unscaledDeltaTime;

            if (_lastDiff != _serverDifference)
            {
                // The counter restarts on every change, and this frame's delta is dropped along
                // with it.
                _localDeltaCounter = 0.0D;
                TriggerUpdateEvent(_lastDiff, _serverDifference);
                _lastDiff = _serverDifference;
            }
        }
        #endregion

        public override long ServerTime()
        {
            _serverDifference = Convert.ToInt64(PepePlatformFacade.Instance().GetServerTimeFromService());

            // Seconds to milliseconds; for example 2.5 s since the last change and a service value
            // of 1000 give 3500. A value changed since Update last counted has no seconds counted yet.
            return (_serverDifference != _lastDiff ? 0 : (long)(_localDeltaCounter * 1000)) + _serverDifference;
        }
    }
}
