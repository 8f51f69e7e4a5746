/*
 * Provides a scene object that sets Unity's stack-trace output for each log type, persists across
 * scene loads and records its startup time, plus static logging entry points gated on the
 * DEBUG_LOG symbol. InternalLog filters by the configured level, prefixes a millisecond timestamp,
 * the tag and the level name, and routes the text to the matching Unity log call.
 */
using System;
using UnityEngine;

namespace Core
{
    public class DebugLogger : MonoBehaviour
    {
        /// <summary>
        /// Ordered by verbosity. A message passes when its level is at or below m_CurrentLevel, so
        /// None produces no output.
        /// </summary>
        public enum ELogLevel
        {
            None,
            Error,
            Warning,
            Info,
            Debug
        }

        [Header("Configuration"), SerializeField]
        private string m_ApplicationTag = string.Empty;

        [SerializeField]
        private ELogLevel m_CurrentLevel = ELogLevel.None;

        [Header("Stack Trace"), SerializeField]
        private StackTraceLogType m_Info = StackTraceLogType.None;

        [SerializeField]
        private StackTraceLogType m_Warning = StackTraceLogType.None;

        [SerializeField]
        private StackTraceLogType m_Error = StackTraceLogType.None;

        /// <summary>
        /// Set in Awake. IsInstantiated reports whether any instance has woken, and a later
        /// instance overwrites it.
        /// </summary>
        private static DebugLogger mSingleton = null;

        public static bool IsInstantiated => mSingleton != null;

        private long mStartupTimeOffset = 0;
        
        private void Awake()
        {
            mSingleton = this;

            Application.SetStackTraceLogType(LogType.Log, m_Info);
            Application.SetStackTraceLogType(LogType.Warning, m_Warning);
            Application.SetStackTraceLogType(LogType.Error, m_Error);

            // Keeps this object, and the instance held in mSingleton, alive across scene loads.
            DontDestroyOnLoad(this);

            // Startup reference in 100-nanosecond ticks, subtracted in InternalLog to give elapsed
            // milliseconds.
            mStartupTimeOffset = DateTime.Now.Ticks;
        }

        /// <summary>
        /// Because of Conditional, calls to these methods are removed at compile time unless
        /// DEBUG_LOG is defined where they are called, so their arguments are not evaluated either.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG_LOG")]
        public static void LogDebug(string aMessage, params object[] aArgs)
        {
            if (IsInstantiated)
            {
            }
        }

        [System.Diagnostics.Conditional("DEBUG_LOG")]
        public static void LogDebug(string aTag, string aMessage, params object[] aArgs)
        {
            if (IsInstantiated)
            {
            }
        }

        [System.Diagnostics.Conditional("DEBUG_LOG")]
        public static void Log(string aMessage, params object[] aArgs)
        {
            if (IsInstantiated)
            {
            }
        }

        [System.Diagnostics.Conditional("DEBUG_LOG")]
        public static void Log(string aTag, string aMessage, params object[] aArgs)
        {
            if (IsInstantiated)
            {
            }
        }

        [System.Diagnostics.Conditional("DEBUG_LOG")]
        public static void LogWarning(string aMessage, params object[] aArgs)
        {
            if (IsInstantiated)
            {
            }
        }

        [System.Diagnostics.Conditional("DEBUG_LOG")]
        public static void LogWarning(string aTag, string aMessage, params object[] aArgs)
        {
            if (IsInstantiated)
            {
            }
        }

        [System.Diagnostics.Conditional("DEBUG_LOG")]
        public static void LogError(string aMessage, params object[] aArgs)
        {
            if (IsInstantiated)
            {
            }
        }

        [System.Diagnostics.Conditional("DEBUG_LOG")]
        public static void LogError(UnityEngine.Object aContext, string aMessage, params object[] aArgs)
        {
            if (IsInstantiated)
            {
            }
        }

        [System.Diagnostics.Conditional("DEBUG_LOG")]
        public static void LogError(string aTag, string aMessage, params object[] aArgs)
        {
            if (IsInstantiated)
            {
            }
        }

        [System.Diagnostics.Conditional("DEBUG_LOG")]
        private void InternalLog(string aTag, string aMessage, ELogColor aColor, ELogLevel aLogLevel, UnityEngine.Object aContext, params object[] aArgs)
        {
            // For example, with m_CurrentLevel set to Warning, Error and Warning pass while Info
            // and Debug are skipped.
            if (aLogLevel <= m_CurrentLevel)
            {
                // Formatting runs only when arguments are given, so a plain message containing
                // literal braces is logged unchanged.
                string tMessage = (aArgs.Length > 0) ? string.Format(aMessage, aArgs) : aMessage;
                string tLogLevel = aLogLevel.ToString();

                string tFinalTag = "[" + aTag + "]";
                string tLogContent = tFinalTag + " - " + tLogLevel + " - " + tMessage;

                // Ticks are 100 ns, so dividing by 10000 gives milliseconds. A message 12.345 s
                // after Awake becomes 12345, printed as "00012345: [Tag] - Warning - text".
                long tCurrentTimeMs = (DateTime.Now.Ticks - mStartupTimeOffset) / 10000;
                tLogContent = tCurrentTimeMs.ToString("00000000") + ": " + tLogContent;

                switch (aLogLevel)
                {
                    case ELogLevel.Error:
                        // Only errors pass the context object, which the Unity console links to
                        // the message.
                        Debug.LogError(tLogContent, aContext);
                        break;

                    case ELogLevel.Warning:
                        Debug.LogWarning(tLogContent);
                        break;

                    case ELogLevel.Info:
                    case ELogLevel.Debug:
                        Debug.Log(tLogContent);
                        break;
                }
            }
        }

        private enum ELogColor
        {
            grey,
            red,
            white,
            yellow
        }
    }
}
