// Stand-in for Unity's Resources and assets (the host, not rebuilt). Resources.Load reads files under
// Host.resourcesPath: a .png is a Texture2D of the image's size, any other file but a .prefab a TextAsset.
// A .prefab is plain text, one object a line, two spaces of indent a level deeper:
//   <name> <component type>... <field>=<resource path>...
// where a field of one of the object's components is set to the resource at that path.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            var file = Path.Combine(Host.resourcesPath ?? Path.Combine(Application.dataPath, "Resources"), path);
            var dir = Path.GetDirectoryName(file);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir, Path.GetFileName(file) + ".*").Select(Read).FirstOrDefault(systemTypeInstance.IsInstanceOfType);
        }

        /// <summary>Nothing to free: there is no renderer.</summary>
        public static void UnloadAsset(Object assetToUnload) { }

        static Object Read(string file)
        {
            var bytes = File.ReadAllBytes(file);
            switch (Path.GetExtension(file))
            {
                case ".prefab":
                    return ReadPrefab(File.ReadAllLines(file));
                case ".png":
                    return new Texture2D(BigEndian(bytes, 16), BigEndian(bytes, 20));
                default:
                    return new TextAsset(bytes);
            }
        }

        static int BigEndian(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }

        static GameObject ReadPrefab(string[] lines)
        {
            var path = new GameObject[lines.Length];
            foreach (var line in lines.Where(l => l.Trim().Length > 0))
            {
                int depth = (line.Length - line.TrimStart().Length) / 2;
                var words = line.Trim().Split(' ');
                var types = words.Skip(1).Where(w => !w.Contains("=")).Select(FindType).ToArray();
                var go = path[depth] = GameObject.Prefab(words[0], types);
                if (depth > 0) go.transform.SetParent(path[depth - 1].transform);
                foreach (var pair in words.Where(w => w.Contains("=")).Select(w => w.Split('=')))
                {
                    foreach (var c in go.components)
                    {
                        var field = c.GetType().GetField(pair[0]);
                        if (field != null) field.SetValue(c, Load(pair[1], field.FieldType));
                    }
                }
            }
            return path[0];
        }

        /// <summary>A type by its short name, this assembly's first.</summary>
        static Type FindType(string name)
        {
            foreach (var assembly in new[] { typeof(Resources).Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies()))
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                var type = types.FirstOrDefault(t => t != null && t.Name == name);
                if (type != null) return type;
            }
            throw new TypeLoadException("no component type " + name);
        }
    }

    public class TextAsset : Object
    {
        internal TextAsset(byte[] bytes) { this.bytes = bytes; }

        public byte[] bytes { get; private set; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }

        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }
}
