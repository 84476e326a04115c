using System;
using System.Collections.Generic;

namespace Assets.Plugins.Scripts.Util {
    /// <summary>
    /// Hands work from other threads to the main thread: Invoke queues it, Loop (Main.Update) runs it.
    /// </summary>
    public class MainDriver : Single<MainDriver> {
        private readonly Queue<Action> _actions = new Queue<Action>();

        public void Invoke(Action action) {
            lock (_actions) {
                _actions.Enqueue(action);
            }
        }

        public void Loop() {
            while (true) {
                Action action;
                lock (_actions) {
                    if (_actions.Count == 0) {
                        return;
                    }
                    action = _actions.Dequeue();
                }
                action();
            }
        }
    }
}
