using System;
using System.Reflection;

namespace Assets.Plugins.Scripts.Util {
    /// <summary>
    /// Loads the hot-update game library and hands out its types.
    /// </summary>
    public class AssemblyLoader : Single<AssemblyLoader> {
        private Assembly _gameAssembly;

        /// <summary>
        /// callBack runs once the library's bundle is loaded; when the bundle is missing,
        /// SimpleLoadAbRes has logged it and callBack does not run.
        /// </summary>
        public void LoadDlls(Action callBack) {
            SimpleLoadAbRes.Instance.LoadResource(SystemConfig.briviriaGameLib, objs => {
                if (objs == null) {
                    return;
                }
                _gameAssembly = Assembly.Load(SimpleLoadAbRes.TransAbToByte(objs));
                callBack();
            });
        }

        /// <summary>
        /// Where code cannot be loaded at run time, the game library is built in and already loaded.
        /// </summary>
        public void InitAssembleForIos() {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
                if (assembly.GetName().Name == SystemConfig.briviriaGameLibForIos) {
                    _gameAssembly = assembly;
                }
            }
        }

        public Type GetDefType(string name) {
            return _gameAssembly == null ? null : _gameAssembly.GetType(name);
        }
    }
}
