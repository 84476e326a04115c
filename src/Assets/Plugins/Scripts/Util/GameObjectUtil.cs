using UnityEngine;

namespace Assets.Plugins.Scripts.Util {
    public static class GameObjectUtil {
        /// <summary>
        /// The first descendant of that name, depth first; null when there is none.
        /// </summary>
        public static GameObject GetChildObjByName(this Transform parent, string name) {
            for (int i = 0; i < parent.childCount; i++) {
                Transform child = parent.GetChild(i);
                if (child.gameObject.name == name) {
                    return child.gameObject;
                }
                GameObject found = GetChildObjByName(child, name);
                if (found != null) {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// That descendant's component whose type has the name typeName; null when either is absent.
        /// </summary>
        public static Component GetChildComponent(this Transform parent, string name, string typeName) {
            GameObject child = GetChildObjByName(parent, name);
            return child == null ? null : child.GetComponent(typeName);
        }
    }
}
