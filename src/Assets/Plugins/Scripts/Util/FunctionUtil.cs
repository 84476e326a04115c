using System;
using Assets.Plugins.Scripts.Comlib;
using Assets.Plugins.Scripts.SendLose;

namespace Assets.Plugins.Scripts.Util {
    public class FunctionUtil {
        /// <summary>
        /// Reports startCode before func, successCode after it returns and failCode when it throws; an
        /// empty code is not reported. The exception is logged, not rethrown, so the caller goes on.
        /// </summary>
        public static void DoFunc(Action func, string startCode = "", string successCode = "", string failCode = "") {
            Report(startCode);
            try {
                func();
            } catch (Exception e) {
                GLog.Except(e);
                Report(failCode);
                return;
            }
            Report(successCode);
        }

        private static void Report(string code) {
            if (!string.IsNullOrEmpty(code)) {
                GameSendLose.SendLose(code);
            }
        }
    }
}
