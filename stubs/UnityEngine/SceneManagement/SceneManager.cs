// Stand-in for Unity's UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode) and UnityEngine.AsyncOperation; scenes are C# builders.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Host;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal Func<AsyncOperation, bool> advance;
        internal bool isLoad;
        public bool isDone { get; private set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;

        internal void Finish()
        {
            isDone = true;
            progress = 1f;
            completed?.Invoke(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        private readonly int m_Handle;   // build index + 1; -1 is DontDestroyOnLoad; 0 no scene
        internal Scene(int handle) { m_Handle = handle; }
        public int handle => m_Handle;
        public int buildIndex => m_Handle > 0 ? m_Handle - 1 : -1;
        public string name => SceneManager.NameOf(m_Handle);
        public bool isLoaded => SceneManager.IsLoaded(m_Handle);
        public bool IsValid() => isLoaded;
        public GameObject[] GetRootGameObjects()
        {
            int h = m_Handle;
            return Engine.AllObjects.Where(o => o.sceneHandle == h && o.transform.parent == null).ToArray();
        }
        public int rootCount => GetRootGameObjects().Length;
        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene o) => m_Handle == o.m_Handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
        public override string ToString() => name;
    }

    public static class SceneManager
    {
        private const int DontDestroy = -1;
        private static readonly Dictionary<int, (string name, Action builder)> registry = new Dictionary<int, (string, Action)>();
        private static readonly List<int> loaded = new List<int>();
        private static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        private static readonly HashSet<int> unloading = new HashSet<int>();
        private static int active;

        /// <summary>The start's scene: loading it runs the builder, then fills fields, Awake and OnEnable.</summary>
        public static void RegisterScene(int buildIndex, string name, Action builder) => registry[buildIndex] = (name, builder);

        public static int sceneCount => loaded.Count;
        public static int sceneCountInBuildSettings => registry.Count;

        public static Scene GetActiveScene() => new Scene(active);

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || scene.handle <= 0) return false;
            active = scene.handle;
            return true;
        }

        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(buildIndex + 1);
        public static Scene GetSceneAt(int index) => new Scene(loaded[index]);
        public static Scene GetSceneByName(string name) =>
            new Scene(registry.Where(r => r.Value.name == name).Select(r => r.Key + 1).FirstOrDefault());

        /// <summary>
        /// Load runs within this call in this stub, unlike Unity, which finishes loading the scene
        /// in the next frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Load(sceneBuildIndex, mode);
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Load(IndexOf(sceneName), mode);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!registry.ContainsKey(sceneBuildIndex))
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            // Progress stops at 0.9 until activation is allowed; then the scene loads at the end of a frame.
            var op = new AsyncOperation { isLoad = true };
            op.advance = o =>
            {
                o.progress = 0.9f;
                if (!o.allowSceneActivation || operations.TakeWhile(x => x != o).Any(x => x.isLoad && !x.allowSceneActivation)) return false;
                Load(sceneBuildIndex, mode);
                return true;
            };
            operations.Add(op);
            return op;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(IndexOf(sceneName), mode);

        /// <summary>Destroys the scene's objects (those moved to DontDestroyOnLoad stay) at the end of the frame.</summary>
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            int h = sceneBuildIndex + 1;
            if (!loaded.Contains(h)) return null;
            var op = new AsyncOperation();
            if (unloading.Add(h)) op.advance = o => { Unload(h); return true; };
            else op.advance = o => true;
            operations.Add(op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene) => UnloadSceneAsync(scene.buildIndex);
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(IndexOf(sceneName));

        private static int IndexOf(string name) => registry.Where(r => r.Value.name == name).Select(r => r.Key).DefaultIfEmpty(-1).First();

        private static void Load(int index, LoadSceneMode mode)
        {
            if (!registry.TryGetValue(index, out var entry))
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (var h in loaded.ToArray()) Unload(h);
                active = 0;
            }
            int handle = index + 1;
            if (!loaded.Contains(handle)) loaded.Add(handle);
            if (active == 0) active = handle;
            Engine.BuildScene(handle, entry.builder);
        }

        private static void Unload(int handle)
        {
            Engine.DestroyScene(handle);
            loaded.Remove(handle);
            unloading.Remove(handle);
            if (active == handle) active = loaded.FirstOrDefault();
        }

        internal static string NameOf(int handle) =>
            handle == DontDestroy ? "DontDestroyOnLoad" : registry.TryGetValue(handle - 1, out var e) ? e.name : null;

        internal static bool IsLoaded(int handle) => handle == DontDestroy || (handle > 0 && loaded.Contains(handle));

        internal static int ActiveHandle => active;

        internal static Scene SceneFromHandle(int handle) => new Scene(handle);

        internal static void MoveToDontDestroyOnLoad(GameObject root) => MoveSubtree(root, DontDestroy);

        internal static void MoveSubtree(GameObject root, int handle)
        {
            foreach (var go in root.Subtree(true)) go.sceneHandle = handle;
        }

        internal static void Tick()
        {
            foreach (var op in operations.ToArray())
            {
                if (op.advance(op))
                {
                    operations.Remove(op);
                    op.Finish();
                }
            }
        }

        internal static void Reset()
        {
            registry.Clear();
            loaded.Clear();
            operations.Clear();
            unloading.Clear();
            active = 0;
        }
    }
}
