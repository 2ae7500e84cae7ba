// Stand-in for Unity: Resources.Load/LoadAll of the blank placeholder assets under Assets/Resources (see Placeholder.cs for the .prefab format).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Has no members here, unlike Unity's AsyncOperation, which offers isDone, progress and a
    /// completed event, so nothing can wait on it or read its state.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
    }

    public static class Resources
    {
        static Dictionary<string, List<string>> s_index;
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        static readonly string[] s_images = { ".png", ".jpg", ".jpeg" };

        static string root { get { return Path.Combine(StandIn.projectRoot, "Assets", "Resources"); } }

        // Asset path (no extension, '/' separated, lower case, as Unity matches it) -> files.
        static Dictionary<string, List<string>> index
        {
            get
            {
                if (s_index != null) return s_index;
                s_index = new Dictionary<string, List<string>>();
                if (Directory.Exists(root))
                    foreach (string f in Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                    {
                        if (f.EndsWith(".meta")) continue;
                        string rel = Path.GetRelativePath(root, f).Replace('\\', '/');
                        string key = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length).ToLowerInvariant();
                        if (!s_index.TryGetValue(key, out List<string> l)) s_index[key] = l = new List<string>();
                        l.Add(f);
                    }
                return s_index;
            }
        }
        // The files under Resources do not change while the program runs: only the loaded objects start over.
        internal static void clearCache() { s_cache.Clear(); }
        static string keyOf(string path) { return path.Replace('\\', '/').Trim('/').ToLowerInvariant(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            if (!index.TryGetValue(keyOf(path), out List<string> files)) return null;
            foreach (string f in files.OrderBy(f => !f.EndsWith(".prefab")))
            {
                Object o = loadFile(f, type);
                if (o != null) return o;
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path, Type type)
        {
            string key = keyOf(path);
            return index.Where(kv => key.Length == 0 || kv.Key == key || kv.Key.StartsWith(key + "/"))
                .SelectMany(kv => kv.Value).Select(f => loadFile(f, type)).Where(o => o != null).ToArray();
        }

        /// <summary>
        /// Unloads nothing and returns a fresh operation at once, whereas Unity frees the assets
        /// that nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        static Object loadFile(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(file);
            if (ext == ".prefab")
            {
                if (!typeof(GameObject).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type != typeof(Object)) return null;
                var go = (GameObject)cached(file, () =>
                {
                    GameObject g = Placeholder.load(File.ReadAllText(file), true);
                    if (g != null) g.name = name;
                    return g;
                });
                if (go == null) return null;
                return type.IsInstanceOfType(go) ? go : go.GetComponent(type);
            }
            if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return null;
            bool image = s_images.Contains(ext);
            if (type == typeof(Sprite))
                return cached(file + "#sprite", () =>
                {
                    var tex = (Texture2D)loadFile(file, typeof(Texture2D));
                    Sprite s = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    s.name = name;
                    return s;
                });
            if (typeof(Texture).IsAssignableFrom(type) || (type == typeof(Object) && image))
                return cached(file + "#texture", () =>
                {
                    var tex = new Texture2D(4, 4) { name = name };
                    tex.LoadImage(File.ReadAllBytes(file));
                    return tex;
                });
            if (type == typeof(TextAsset) || type == typeof(Object))
                return cached(file + "#text", () => new TextAsset(File.ReadAllText(file)) { name = name });
            // The file's contents are never read: every Material comes out on the Sprites/Default
            // shader with default properties, whereas Unity loads the shader and values saved in
            // the asset.
            if (type == typeof(Material)) return cached(file + "#material", () => new Material(Shader.Find("Sprites/Default")) { name = name });
            if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
            // Other asset kinds (AudioClip, ...) are blank objects of that kind.
            return cached(file + "#" + type.Name, () => { var o = (Object)Activator.CreateInstance(type); o.name = name; return o; });
        }

        static Object cached(string key, Func<Object> make)
        {
            if (!s_cache.TryGetValue(key, out Object o) || !o) s_cache[key] = o = make();
            return o;
        }
    }
}
