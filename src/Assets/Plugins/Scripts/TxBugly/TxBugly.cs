using System.IO;
using Assets.Plugins.Scripts.Util;
using UnityEngine;

namespace Assets.Plugins.Scripts.TxBugly {
    /// <summary>
    /// Crash log: each exception that reaches Unity's log is appended, with its stack, to crash.log
    /// under SystemConfig.LogPath. The crash-report service itself is not part of this project.
    /// </summary>
    public class TxBugly : Single<TxBugly> {
        public void Start() {
            Application.logMessageReceived += OnLog;
        }

        private void OnLog(string condition, string stackTrace, LogType type) {
            if (type != LogType.Exception) {
                return;
            }
            Directory.CreateDirectory(SystemConfig.LogPath);
            File.AppendAllText(Path.Combine(SystemConfig.LogPath, "crash.log"), condition + "\n" + stackTrace + "\n");
        }
    }
}
