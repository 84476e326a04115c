/*
 * Generic lazy singleton: Instance creates T on first access and returns that same object until
 * DestroyInstance runs.
 */
using System;
using System.Reflection;

namespace Assets.Plugins.Scripts.Util {
    public class Single<T> where T : class,new() {
        private static T _mInstance = null;

        public Single() {
        }

        public static T Instance {
            get {
                if (null == _mInstance) {
                    _mInstance = Activator.CreateInstance<T>();
                }
                return _mInstance;
            }
        }

        public static void DestroyInstance() {
            if (_mInstance != null) {
                // Finds a public method named OnDestroy on T by reflection and calls it with no
                // arguments. The instance is then cleared, so the next Instance access creates a
                // fresh object.
                MethodInfo method = typeof(T).GetMethod("OnDestroy");
                if (method != null) {
                    method.Invoke(_mInstance, null);
                }
                _mInstance = null;
            }
        }
    }
}
