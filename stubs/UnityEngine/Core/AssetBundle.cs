// Stand-in for Unity's UnityEngine.AssetBundle: a bundle is a ZIP archive whose entries are the assets (named without extension).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
        private readonly List<string> order = new List<string>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            var bundle = new AssetBundle { name = Path.GetFileName(path) };
            using (var zip = ZipFile.OpenRead(path))
            {
                foreach (var e in zip.Entries)
                {
                    if (e.FullName.EndsWith("/")) continue;
                    using var s = e.Open();
                    using var m = new MemoryStream();
                    s.CopyTo(m);
                    if (!bundle.entries.ContainsKey(e.FullName)) bundle.order.Add(e.FullName);
                    bundle.entries[e.FullName] = m.ToArray();
                }
            }
            return bundle;
        }

        public bool Contains(string name) => entries.ContainsKey(name);
        public string[] GetAllAssetNames() => order.ToArray();

        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));

        public Object LoadAsset(string name, Type type)
        {
            if (name == null || !entries.TryGetValue(name, out var data)) return null;
            return Make(type, name, data);
        }

        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object
        {
            if (name == null || !entries.TryGetValue(name, out var data)) return Array.Empty<T>();
            if (!typeof(Sprite).IsAssignableFrom(typeof(T))) return new[] { (T)Make(typeof(T), name, data) };
            // Sprites come from the entry's text, one blank sprite for each non-empty line and
            // named by it, while Unity gives the sprites sliced from the stored texture.
            return Encoding.UTF8.GetString(data).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0)
                .Select(l => (T)Blank(typeof(T), l)).ToArray();
        }

        public T[] LoadAllAssets<T>() where T : Object => order.Select(n => (T)Make(typeof(T), n, entries[n])).ToArray();

        /// <summary>
        /// Does nothing, while Unity frees the bundle and, with true, destroys the assets loaded
        /// from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }

        private static Object Make(Type type, string name, byte[] data)
        {
            if (typeof(TextAsset).IsAssignableFrom(type) || type == typeof(Object)) return new TextAsset(data) { name = name };
            return Blank(type, name);
        }

        // A blank art asset: a name and no pixels.
        internal static Object Blank(Type type, string name)
        {
            if (type == typeof(Sprite)) return Sprite.Blank(name);
            if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(64, 64) { name = name };
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var so = ScriptableObject.CreateInstance(type);
                so.name = name;
                return so;
            }
            if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null
                && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
            {
                var o = (Object)Activator.CreateInstance(type);
                o.name = name;
                return o;
            }
            return null;
        }
    }
}
