// Stand-in for UnityEngine.SceneManagement. Scenes are not files here: the host registers a builder
// per scene path. Loading a scene destroys the current scene's objects (not the DontDestroyOnLoad
// ones), runs the builder to create the new scene's root objects, then raises sceneLoaded. The load
// happens at the end of the frame it was asked in, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handle;

        public string path { get; internal set; }
        public string name { get { return path == null ? null : path.Split('/').Last(); } }
        public bool isLoaded { get { var h = handle; return h != 0 && SceneManager.loaded.Any(s => s.handle == h); } }
        /// <summary>
        /// Always -1 in this stub. Unity gives -1 only for a scene that is not in the Build
        /// Settings, and otherwise gives the scene's index there.
        /// </summary>
        public int buildIndex { get { return -1; } }
        public bool IsValid() { return handle != 0; }

        public GameObject[] GetRootGameObjects()
        {
            var h = handle;
            return Engine.RootObjects().Where(o => o.scene.handle == h).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
        public override bool Equals(object other) { return other is Scene s && s.handle == handle; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<Scene> loaded = new List<Scene>();
        static readonly List<(string path, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        static int nextHandle = 2;
        static Scene active = new Scene { handle = 1, path = "Untitled" };

        internal static readonly Scene DontDestroyOnLoadScene = new Scene { handle = -1, path = "DontDestroyOnLoad" };

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        /// <summary>Stand-in only: the host's builder that creates a scene's root objects.</summary>
        public static void RegisterBuilder(string path, Action builder)
        {
            builders[path] = builder;
        }

        public static int sceneCount { get { return Math.Max(1, loaded.Count); } }

        public static Scene GetActiveScene()
        {
            return active;
        }

        public static Scene GetSceneAt(int index)
        {
            return loaded.Count == 0 ? active : loaded[index];
        }

        public static void LoadScene(string path)
        {
            LoadScene(path, LoadSceneMode.Single);
        }

        public static void LoadScene(string path, LoadSceneMode mode)
        {
            pending.Add((path, mode, new AsyncOperation()));
        }

        public static AsyncOperation LoadSceneAsync(string path)
        {
            return LoadSceneAsync(path, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string path, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            pending.Add((path, mode, op));
            return op;
        }

        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var (path, mode, op) = pending[0];
                pending.RemoveAt(0);
                Load(path, mode);
                op.Finish();
            }
        }

        static void Load(string path, LoadSceneMode mode)
        {
            // A path with no registered builder throws here, out of ProcessPending. That load's
            // operation is never finished, and any later requests stay queued. Unity instead logs
            // an error for a scene missing from the Build Settings and throws nothing.
            if (!builders.TryGetValue(path, out var builder))
                throw new ArgumentException("Scene '" + path + "' couldn't be loaded because it has no builder.");
            if (mode == LoadSceneMode.Single)
            {
                var old = loaded.ToList();
                old.Add(active);
                foreach (var go in Engine.RootObjects().Where(o => o.scene.handle != DontDestroyOnLoadScene.handle))
                    Engine.DestroyNow(go);
                loaded.Clear();
                foreach (var scene in old.Distinct())
                    sceneUnloaded?.Invoke(scene);
            }
            var created = new Scene { handle = nextHandle++, path = path };
            loaded.Add(created);
            if (mode == LoadSceneMode.Single)
                active = created;
            var previous = active;
            active = created;
            builder();
            active = mode == LoadSceneMode.Single ? created : previous;
            sceneLoaded?.Invoke(created, mode);
        }

        internal static void Reset()
        {
            pending.Clear();
            loaded.Clear();
            active = new Scene { handle = 1, path = "Untitled" };
        }
    }
}
