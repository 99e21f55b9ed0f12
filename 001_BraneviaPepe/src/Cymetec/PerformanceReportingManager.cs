/*
 * Measures startup phases, total startup time and first-install time in real seconds and reports
 * them to AnalyticsService. It also attaches an FPSRecorder when remote config enables FPS
 * reporting. Each timer is a nullable start time where null means stopped, and a start or stop
 * called out of order logs a warning and returns. Time spent with the application paused is summed
 * in OnApplicationPause and subtracted from each measurement. The install timer leaves a
 * PlayerPrefs flag, so the install time is reported once per device unless a forced reset is
 * requested.
 */
using UnityEngine;

namespace Cymetec
{
    public class PerformanceReportingManager : MonoBehaviour
    {
        private const string INSTALL_TIME_KEY = "SP.Performance.InstallTime";

        private SPRemoteConfig remoteConfig;

        /// <summary>
        /// Start of the current phase; TrackStartupEvent moves it forward, so each phase time
        /// covers the span between consecutive events.
        /// </summary>
        private float? phaseTimeStopwatch = null;
        private float? totalTimeStopwatch = null;
        private float? installTimeStopwatch = null;
        private float startupTimePaused = 0.0f;
        private float phaseTimePaused = 0.0f;
        private float installTimePaused = 0.0f;
        private float pauseStartTime = 0f;
        private FPSRecorder fpsRecorder = null;
        /// <summary>
        /// Set by StartInstallTimer and sent with every startup timing event; nothing in this class
        /// sets it back to false.
        /// </summary>
        private bool _isInstall = false;

        public virtual void Init(SPRemoteConfig remoteConfig)
        {
            this.remoteConfig = remoteConfig;

            // Init needs a non-null config, since it is read here; with FPS reporting disabled, no
            // recorder is added or configured.
            if (this.remoteConfig.performanceFPSReportingEnabled)
            {
                // Reusing an existing component keeps two recorders on the same GameObject from
                // each sending its own events.
                fpsRecorder = gameObject.GetComponent<FPSRecorder>();
                
                if (fpsRecorder == null)
                {
                    fpsRecorder = gameObject.AddComponent<FPSRecorder>();
                }
                
                fpsRecorder.Init( this.remoteConfig.performanceFPSReportingInterval);
            }
        }
        
        public void StartInstallTimer( bool forceReset = false )
        {
            if ( installTimeStopwatch.HasValue )
            {
                SPLogger.LogWarning( "The Install Timer is already running.  Please call StopInstallTimer() before calling StartInstallTimer()." );
                return;
            }

            // The flag written by StopInstallTimer survives restarts, so measuring a second
            // install needs forceReset.
            if ( PlayerPrefs.HasKey( INSTALL_TIME_KEY ) && !forceReset )
            {
                SPLogger.LogWarning( "The Install time has already been recorded.  Please run StartInstallTimer(true) if you need to record a new install time." );
                return;
            }                

            installTimePaused = 0.0f;
            installTimeStopwatch = Time.realtimeSinceStartup;    
            _isInstall = true;        
        }

        public void StopInstallTimer()
        {
            if ( !installTimeStopwatch.HasValue )
            {
                SPLogger.LogWarning( "The Install Timer is not running, please call StartInstallTimer() before calling StopInstallTimer()." );
                return;
            }

            float now = Time.realtimeSinceStartup;
            float installTime = now - installTimeStopwatch.Value - installTimePaused;
            
            AnalyticsService.Instance.TrackInstallTime( installTime );
            // Only the key's presence is checked anywhere in this class; the stored value is never
            // read.
            PlayerPrefs.SetInt( INSTALL_TIME_KEY, 1 );

            installTimeStopwatch = null;
            installTimePaused = 0.0f;
        }

        public void StartStartupTimer()
        {
            if (phaseTimeStopwatch != null || totalTimeStopwatch != null)
            {
                SPLogger.LogWarning("The Startup Timer is already running.  Please call StopStartupTimer() before calling StartStartupTimer().");
                return;
            }

            float now = Time.realtimeSinceStartup;
            phaseTimeStopwatch = now;
            totalTimeStopwatch = now;
            startupTimePaused = 0.0f;
            phaseTimePaused = 0.0f;

            AnalyticsService.Instance.TrackStartupTimingEvent("START", 0.0f, 0.0f, _isInstall);
        }

        public void StopStartupTimer()
        {
            if ( phaseTimeStopwatch == null || totalTimeStopwatch == null )
            {
                SPLogger.LogWarning( "The Startup Timer is not running.  Please call StartStartupTimer() before calling StopStartupTimer()." );
                return;
            }

            float now = Time.realtimeSinceStartup;
            float phaseTime = now - phaseTimeStopwatch.Value - phaseTimePaused;
            float totalTime = now - totalTimeStopwatch.Value - startupTimePaused;
            
            AnalyticsService.Instance.TrackStartupTimingEvent("END", phaseTime, totalTime, _isInstall);

            phaseTimeStopwatch = null;
            totalTimeStopwatch = null;
            startupTimePaused = 0.0f;
            phaseTimePaused = 0.0f;
        }

        public void TrackStartupEvent( string label )
        {
            if (phaseTimeStopwatch == null || totalTimeStopwatch == null)
            {
                SPLogger.LogWarning("The Startup Timer is not running.  Please call StartStartupTimer() before calling TrackStartupEvent().");
                return;
            }

            float now = Time.realtimeSinceStartup;
            // Example: start at 10 s, pause from 11 s to 12 s, then this call at 13 s reports
            // phase 13-10-1 = 2 and total 2; StopStartupTimer at 16 s then reports phase 16-13-0 =
            // 3 and total 16-10-1 = 5.
            float phaseTime = now - phaseTimeStopwatch.Value - phaseTimePaused;
            float totalTime = now - totalTimeStopwatch.Value - startupTimePaused;

            AnalyticsService.Instance.TrackStartupTimingEvent(label, phaseTime, totalTime, _isInstall);
            // Only the phase clock restarts here; the total clock and its pause sum keep running
            // until StopStartupTimer.
            phaseTimeStopwatch = now;
            phaseTimePaused = 0.0f;
        }
        
        private void OnApplicationPause(bool pauseStatus)
        {
            if ( pauseStatus )
            {
                pauseStartTime = Time.realtimeSinceStartup;
            }
            else
            {
                // The same paused span is added to all three sums whether or not a timer is
                // running; each Start method zeroes its own sum, so pauses before a start are not
                // counted.
                float secondsSpentPaused = Time.realtimeSinceStartup - pauseStartTime;

                startupTimePaused += secondsSpentPaused;
                installTimePaused += secondsSpentPaused;
                phaseTimePaused += secondsSpentPaused;
            }
        }
    }
}
