/*
 * Converts between the current time and Unix-epoch timestamps in whole seconds, passed as strings.
 */
using System;
using LitJson;
using Assets.Plugins.Scripts.Comlib;

namespace Assets.Plugins.Scripts.Util {
    public class TimeUtil {
        public TimeUtil() {

        }

        public static string TimeStamp() {
            DateTime startTime = new DateTime(1970, 1, 1);
            // A tick is 100 ns, so dividing the tick difference by 10,000,000 gives whole seconds
            // since 1970.
            long ts = (System.DateTime.UtcNow.Ticks - startTime.Ticks) / 10000000;
            return ts.ToString();
        }

        public static DateTime ConvertToDateTime(string timestamp) {
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            // Appending seven zeros multiplies the seconds by 10,000,000 to get ticks, e.g. "60"
            // becomes 600000000 ticks, which is one minute. The result is added to a 1970 start
            // converted to local time.
            long lTime = long.Parse(timestamp + "0000000");
            TimeSpan toNow = new TimeSpan(lTime);
            return startTime.Add(toNow);
        }
    }
}
