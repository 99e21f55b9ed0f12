/*
 * Sends periodic heartbeat events through CymetecPlatform, with on/off and timing taken from an
 * SPRemoteConfig passed to Init. A coroutine sends one heartbeat at once and then one per pulse
 * interval. Pausing the app stops the coroutine and records the pause time in UTC. On resume, a
 * pause no longer than the backfill threshold is filled with heartbeats stamped by a time
 * override, and then the coroutine restarts. Subclasses can change how normal and backfill
 * heartbeats are sent.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cymetec
{
    public class HeartbeatManager : MonoBehaviour
    {
        protected SPRemoteConfig remoteConfig;

        private Coroutine heartbeatCoroutine;
        private const string BackfillReason = "backfill_generic";
        /// <summary>
        /// Set at construction, so a resume with no earlier pause measures the gap from when the
        /// object was created.
        /// </summary>
        private DateTime pauseTime = DateTime.UtcNow;

        /// <summary>
        /// Reused for every backfill heartbeat. Each send overwrites both keys, so the same
        /// dictionary instance goes to every TrackHeartbeat call.
        /// </summary>
        private readonly Dictionary<string, object> _heartbeatExtras = new Dictionary<string, object>();

        public virtual void Init(SPRemoteConfig remoteConfig)
        {
            if(remoteConfig == null)
            {
                return;
            }
            this.remoteConfig = remoteConfig;
            StartHeartbeat();
        }

        /// <summary>
        /// Loops until StopCoroutine ends it. The first heartbeat goes out before any wait.
        /// </summary>
        IEnumerator Heartbeat(float pulseSeconds)
        {
            while (true)
            {
                SendNormalHeartbeat();
                yield return new WaitForSeconds(pulseSeconds);
            }
        }

        void OnApplicationPause(bool pauseStatus)
        {
            if (!remoteConfig || !remoteConfig.heartbeatPulseEnabled)
            {
                return;
            }

            if (pauseStatus)
            {
                StopHeartbeat();
                pauseTime = DateTime.UtcNow;
                return;
            }

            var pauseDuration = DateTime.UtcNow - pauseTime;
            var pauseDurationInSeconds = pauseDuration.TotalSeconds;

            if (pauseDurationInSeconds <= remoteConfig.heartbeatBackfillThreshold)
            {
                GenerateHeartbeatBackfill(pauseTime, (int)pauseDurationInSeconds, BackfillReason);
            }

            StartHeartbeat();
        }

        protected void GenerateHeartbeatBackfill(DateTime startTime, int timeGapSeconds, string backfillContext)
        {
            var time = startTime;
            var interval = new TimeSpan(0, 0, (int)remoteConfig.heartbeatPulseInterval);
            // Example: a 95-second gap with a 30-second interval gives 3 heartbeats, stamped at
            // start, start+30s and start+60s. Spacing uses the interval truncated to whole
            // seconds.
            var heartbeatsToCreate = (int)(timeGapSeconds / remoteConfig.heartbeatPulseInterval);
            for (int i = 0; i < heartbeatsToCreate; i++)
            {
                SendBackfillHeartbeat(time.ToFileTimeUtc(), backfillContext);
                time = time.Add(interval);
            }
        }

        protected virtual void SendNormalHeartbeat()
        {
            CymetecPlatform.Instance.TrackHeartbeat(null);
        }

        protected virtual void SendBackfillHeartbeat(long fileTimeUtc, string backfillContext)
        {
            _heartbeatExtras["time_override"] = fileTimeUtc;
            _heartbeatExtras["heartbeat_context"] = backfillContext;
            CymetecPlatform.Instance.TrackHeartbeat(_heartbeatExtras);
        }

        public void StartHeartbeat()
        {
            if (!remoteConfig)
            {
                return;
            }

            // The null check keeps a repeated call from starting a second coroutine.
            if (remoteConfig.heartbeatPulseEnabled && heartbeatCoroutine == null)
            {
                heartbeatCoroutine =
                    StartCoroutine(Heartbeat(remoteConfig.heartbeatPulseInterval));
            }
        }

        public void StopHeartbeat()
        {
            if (!remoteConfig)
            {
                return;
            }

            if (heartbeatCoroutine != null)
            {
                StopCoroutine(heartbeatCoroutine);
                heartbeatCoroutine = null;
            }
        }
    }
}
