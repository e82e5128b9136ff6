// Stand-in for the game engine's (UnityEngine) Resources and TextAsset: host-registered assets, then files under Engine.ResourcesFolder (text as TextAsset, art as a blank placeholder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] _bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }
        public string text { get { return Encoding.UTF8.GetString(_bytes); } }
        public byte[] bytes { get { return _bytes; } }
    }

    public static class Resources
    {
        static readonly string[] textExt = { ".txt", ".json", ".html", ".htm", ".xml", ".csv", ".yaml", ".yml", ".bytes", ".md", ".fnt" };
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset;
            if (Engine.resources.TryGetValue(path, out asset)) return Match(asset, systemTypeInstance);
            var file = FindFile(path);
            return file == null ? null : FromFile(path, file, systemTypeInstance);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            var prefix = path.TrimEnd('/') + "/";
            foreach (var kv in Engine.resources)
                if ((kv.Key.Equals(path, StringComparison.OrdinalIgnoreCase) || kv.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) && Match(kv.Value, typeof(T)) is T t) list.Add(t);
            var dir = Path.Combine(Engine.ResourcesFolder, path);
            if (Directory.Exists(dir))
            {
                var files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (var f in files)
                {
                    if (f.EndsWith(".meta")) continue;
                    var rel = Path.GetRelativePath(Engine.ResourcesFolder, f).Replace('\\', '/');
                    rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                    if (Engine.resources.ContainsKey(rel)) continue;
                    if (FromFile(rel, f, typeof(T)) is T t) list.Add(t);
                }
            }
            return list.ToArray();
        }

        static Object Match(Object asset, Type type)
        {
            if (type.IsInstanceOfType(asset)) return asset;
            var g = asset as GameObject ?? (asset as Component)?.gameObject;
            if (g == null) return null;
            if (type == typeof(GameObject)) return g;
            return typeof(Component).IsAssignableFrom(type) ? g.GetComponent(type) : null;
        }

        static string FindFile(string path)
        {
            var full = Path.Combine(Engine.ResourcesFolder, path);
            var dir = Path.GetDirectoryName(full);
            var stem = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (var f in Directory.GetFiles(dir))
                if (!f.EndsWith(".meta") && string.Equals(Path.GetFileNameWithoutExtension(f), stem, StringComparison.OrdinalIgnoreCase)) return f;
            return null;
        }

        static Object FromFile(string path, string file, Type type)
        {
            bool text = Array.IndexOf(textExt, Path.GetExtension(file).ToLowerInvariant()) >= 0;
            if (text && !type.IsAssignableFrom(typeof(TextAsset))) return null;
            // A GameObject or component request never loads a file in this stub, so prefabs are
            // found only among host-registered assets, unlike Unity, which loads prefabs placed
            // under a Resources folder.
            if (!text && (type.IsAbstract || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))) return null;
            var key = path + "|" + (text ? "text" : type.FullName);
            Object o;
            if (cache.TryGetValue(key, out o)) return o;
            o = text ? new TextAsset(File.ReadAllBytes(file)) : (Object)Engine.Create(type);
            o.name = Path.GetFileNameWithoutExtension(file);
            cache[key] = o;
            return o;
        }
    }
}
