// Stand-in for the Adjust attribution SDK (com.adjust.sdk): there is no attribution service here, so nothing is sent; see README.md.
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public enum AdjustLogLevel
    {
        Verbose = 1,
        Debug,
        Info,
        Warn,
        Error,
        Assert,
        Suppress
    }

    public class AdjustConfig
    {
        public AdjustConfig(string appToken, AdjustEnvironment environment)
        {
            AppToken = appToken;
            Environment = environment;
            LogLevel = AdjustLogLevel.Info;
        }

        public string AppToken { get; private set; }

        public AdjustEnvironment Environment { get; private set; }

        public AdjustLogLevel LogLevel { get; private set; }

        public void setLogLevel(AdjustLogLevel logLevel)
        {
            LogLevel = logLevel;
        }
    }

    public class AdjustEvent
    {
        public AdjustEvent(string eventToken)
        {
            EventToken = eventToken;
            CallbackParameters = new Dictionary<string, string>();
        }

        public string EventToken { get; private set; }

        public Dictionary<string, string> CallbackParameters { get; private set; }

        public void addCallbackParameter(string key, string value)
        {
            CallbackParameters[key] = value;
        }
    }

    public static class Adjust
    {
        public static AdjustConfig Config { get; private set; }

        /// <summary>
        /// This stub only keeps the config in the static Config property. The real Adjust SDK
        /// starts its tracking session here and has no such public property.
        /// </summary>
        public static void start(AdjustConfig adjustConfig)
        {
            Config = adjustConfig;
        }

        /// <summary>With no attribution service to send to, the event is dropped.</summary>
        public static void trackEvent(AdjustEvent adjustEvent)
        {
        }
    }
}
