/*
 * Samples the frame rate every frame and, after a set period of real time, sends one
 * "sys.framerate" custom event with the mean, minimum, maximum, sample standard deviation, sample
 * count, scene name and battery level. Update keeps a running mean and variance (Welford's
 * method), so no per-frame history is stored. RecordAndReset sends the event and clears the
 * statistics, and Init sets the period length and clears them. The period clock starts at the
 * first sample after a reset, not at Init.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Cymetec
{
    public class FPSRecorder : MonoBehaviour
    {
        public FPSRecorder()
        {
            Reset();
        }
        
        public void Init( float _sampling_period)
        {         
            m_periodLength = _sampling_period;
            Reset();
        }        

        //Reset the recorder        
        private void Reset()
        {           
            m_n = 0;
            m_high = 0.0f;
            m_low =  float.MaxValue;
            m_oldM = 0.0f;
            m_newM = 0.0f;
            m_oldS = 0.0f;
            m_newS = 0.0f;
            m_periodEnd = float.MaxValue;
        }

        //Track the frame rate and reset the recorder
        public void RecordAndReset(string _scene_name)
        {            
            if ( m_n > 1)
            {
                // m_newS holds the sum of squared deviations and is divided by n-1, which is why
                // at least two samples are needed; with fewer, nothing is sent and the state is
                // kept.
                TrackFramerate(_scene_name, m_newM, m_low, m_high, m_n, Mathf.Sqrt(m_newS/(m_n-1)));
                Reset();
            }            
        }
        
        public void Update()
        {
            // Time.deltaTime is scaled time, so a zero time scale gives zero here; skipping avoids
            // a division by zero and leaves those frames out of the statistics.
            if (Time.deltaTime <= 0)
                return;

            float value = 1.0f / Time.deltaTime;
            float elapsed = Time.realtimeSinceStartup;
            
            m_n++;
            
            if (m_high < value)
            {
                m_high = value;
            }
            
            if (m_low > value)
            {                
                m_low = value;     
            }
            
            // Until this first sample, m_periodEnd is float.MaxValue, so a report can only fire
            // once a period has actually begun.
            if (m_n == 1)
            {
                m_oldM = m_newM = value;
                m_oldS = 0;
                
                m_periodEnd = elapsed + m_periodLength;
            }
            else
            {
                // Example with rates 30 then 60: the first sample sets M=30, S=0; the second gives
                // M=30+(60-30)/2=45 and S=0+(60-30)*(60-45)=450, so the reported deviation is
                // sqrt(450/1)≈21.2.
                m_newM = m_oldM + (value - m_oldM) / m_n;
                m_newS = m_oldS + (value - m_oldM) * (value - m_newM);
                
                m_oldM = m_newM;
                m_oldS = m_newS;
            }
            
            if (elapsed > m_periodEnd)
            {        
                string scene_name = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
                RecordAndReset(scene_name);
            }
        }
  
        //Track the frames per seconds
        private void TrackFramerate(string _scene,float _fps_average, float _fps_low, float _fps_high, int _fps_samples, float _fps_stddev)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["scene"] = _scene;
            data["fps_average"] = _fps_average;
            data["fps_low"] = _fps_low;
            data["fps_high"] = _fps_high;
            data["fps_samples"] = _fps_samples;
            data["fps_stddev"] = _fps_stddev;       
            data["battery_level"] = NativeInfo.GetBatteryLevel();
            CymetecPlatform.Instance.TrackCustomEvent("sys.framerate", data, false);
        }
        

        //FPS parameters                        
        private int m_n;
        private float m_high;
        private float m_low;
        private float m_oldM;
        private float m_newM;
        private float m_oldS;
        private float m_newS;    
        private float m_periodEnd;

        /// <summary>
        /// Used as the period in seconds when Init is never called.
        /// </summary>
        private float m_periodLength = 60.0f;
        
    }
}
