using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Assets.Plugins.Scripts.Util {
    /// <summary>
    /// Timers on the main thread: Main.Update calls Tick each frame, which runs what is due by a real
    /// clock, oldest timer first.
    /// </summary>
    public class EventQueue {
        private class Timer {
            public long due;
            public int interval;
            public Action action;
        }

        private static readonly SortedDictionary<uint, Timer> _timers = new SortedDictionary<uint, Timer>();
        private static readonly Stopwatch _clock = Stopwatch.StartNew();
        private static uint _lastKey = 0;

        /// <summary>
        /// action runs after delay ms, then every interval ms; an interval of 0 runs it once. The key is
        /// never 0, which callers keep for "no timer".
        /// </summary>
        public static uint AddTimer(int delay, int interval, Action action) {
            _timers[++_lastKey] = new Timer { due = _clock.ElapsedMilliseconds + delay, interval = interval, action = action };
            return _lastKey;
        }

        public static void DelTimer(uint key) {
            _timers.Remove(key);
        }

        /// <summary>
        /// A callback may add or delete timers: one it deletes does not run in this tick.
        /// </summary>
        public static void Tick() {
            long now = _clock.ElapsedMilliseconds;
            foreach (uint key in _timers.Keys.ToList()) {
                Timer timer;
                if (!_timers.TryGetValue(key, out timer) || timer.due > now) {
                    continue;
                }
                if (timer.interval > 0) {
                    timer.due = now + timer.interval;
                } else {
                    _timers.Remove(key);
                }
                timer.action();
            }
        }
    }
}
