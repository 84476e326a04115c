/*
 * Filters messages by severity before handing them to Unity's Debug log: each output method asks
 * IsOn about its own flag against one static mask, and SetLogLevel overwrites that mask, so a
 * change applies to every later call from any caller.
 */
using System;
using UnityEngine;

namespace Assets.Plugins.Scripts.Comlib {
    /// <summary>
    /// 日志。A message is printed through Debug only while its LogLevel flag is set; every level is on
    /// until SetLogLevel.
    /// </summary>
    public class GLog {
        private static LogLevel _logLevel = LogLevel.Debug | LogLevel.Info | LogLevel.Warning | LogLevel.Error | LogLevel.Except;

        public static void SetLogLevel(LogLevel level) {
            // Overwrites rather than adds: after SetLogLevel(LogLevel.Warning | LogLevel.Error),
            // Info and Except print nothing.
            _logLevel = level;
        }

        public static void Info(string msg) {
            if (IsOn(LogLevel.Info)) {
                Debug.Log(msg);
            }
        }

        public static void Warning(string msg) {
            if (IsOn(LogLevel.Warning)) {
                Debug.LogWarning(msg);
            }
        }

        public static void Error(string msg) {
            if (IsOn(LogLevel.Error)) {
                Debug.LogError(msg);
            }
        }

        public static void Except(Exception e) {
            if (IsOn(LogLevel.Except)) {
                Debug.LogException(e);
            }
        }

        private static bool IsOn(LogLevel level) {
            return (_logLevel & level) != 0;
        }
    }
}
