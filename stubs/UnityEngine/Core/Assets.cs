// Stand-in for Unity's asset types (TextAsset, Texture, Texture2D, Sprite, Font, AudioClip) and Resources: blank art with names.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] data;
        public TextAsset() : this(Array.Empty<byte>()) { }
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
        internal TextAsset(byte[] data) { this.data = data; }
        public string text => Encoding.UTF8.GetString(data);
        public byte[] bytes => (byte[])data.Clone();
        public override string ToString() => text;
    }

    public class Texture : Object
    {
        private int w = 64, h = 64;
        public virtual int width { get => w; set => w = value; }
        public virtual int height { get => h; set => h = value; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public void Apply() { }
        /// <summary>
        /// Pixels are dropped and GetPixel always gives clear, unlike Unity, which stores and
        /// returns them.
        /// </summary>
        public void SetPixel(int x, int y, Color color) { }
        public Color GetPixel(int x, int y) => Color.clear;
        public static Texture2D whiteTexture => new Texture2D(4, 4) { name = "whiteTexture" };
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; }
        public float pixelsPerUnit => 100f;
        public Vector2 pivot => rect.size / 2f;
        /// <summary>
        /// The pivot argument is ignored, and pivot is always the centre of the rect.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
        internal static Sprite Blank(string name) => new Sprite { name = name, texture = new Texture2D(64, 64) { name = name }, rect = new Rect(0, 0, 64, 64) };
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; } = 1f;
        public int channels => 2;
        public int frequency => 44100;
    }

    public static class Resources
    {
        /// <summary>TextAsset: reads Resources/path.* next to the program; art types: a blank asset named for the path.</summary>
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path) => Load(path, typeof(TextAsset));

        public static Object Load(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (typeof(TextAsset).IsAssignableFrom(type) || type == typeof(Object))
            {
                string full = Path.Combine(Application.dataPath, "Resources", path);
                string dir = Path.GetDirectoryName(full);
                if (!Directory.Exists(dir)) return null;
                string file = File.Exists(full) ? full : Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
                return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            // Art types give a blank named asset even with no file behind it, while Unity returns
            // null for a missing one.
            return AssetBundle.Blank(type, name);
        }

        /// <summary>
        /// Always empty here, unlike Unity, which loads every asset under the path.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object => Array.Empty<T>();
        public static void UnloadUnusedAssets() { }
    }
}
