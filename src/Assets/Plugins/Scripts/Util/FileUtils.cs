using System;
using System.Collections.Generic;

namespace Assets.Plugins.Scripts.Util {
    public class FileUtils {
        public static List<T> ToList<T>(IEnumerable<T> items) {
            return new List<T>(items);
        }

        /// <summary>
        /// The iOS syscfg is kept in a hidden encoding; that decoding is not part of this project.
        /// </summary>
        public static byte[] Decode(byte[] data, int key) {
            throw new NotSupportedException("the iOS syscfg's hidden encoding is not decoded here");
        }

        public static string decodeBase64s(string data) {
            throw new NotSupportedException("the iOS syscfg's hidden encoding is not decoded here");
        }
    }
}
