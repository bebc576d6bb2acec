// Stand-in for the Unity engine (UnityEngine.SceneManagement): the build scenes, loading and unloading them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal class SceneData
    {
        public string name;
        public bool loaded;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene
    {
        internal SceneData data;
        public string name => data?.name;
        public bool isLoaded => data != null && data.loaded;
        public GameObject[] GetRootGameObjects()
        {
            if (data == null) throw new ArgumentException("The scene is invalid.");
            return data.roots.ToArray();
        }
    }

    public static class SceneManager
    {
        internal static readonly List<(string path, Action build)> buildScenes = new List<(string, Action)>();
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static SceneData dontDestroyOnLoad = new SceneData { name = "DontDestroyOnLoad", loaded = true };
        internal static SceneData assets = new SceneData { name = "Assets" };
        internal static SceneData active, building;
        static readonly List<(int index, LoadSceneMode mode, AsyncOperation op)> pending = new List<(int, LoadSceneMode, AsyncOperation)>();

        internal static bool Building => building != null;
        internal static SceneData Placement() => building ?? active;
        internal static IEnumerable<SceneData> LoadedScenes() => new[] { dontDestroyOnLoad }.Concat(scenes).ToList();

        internal static void Reset()
        {
            buildScenes.Clear();
            scenes.Clear();
            pending.Clear();
            dontDestroyOnLoad = new SceneData { name = "DontDestroyOnLoad", loaded = true };
            assets = new SceneData { name = "Assets" };
            active = building = null;
        }

        public static int sceneCountInBuildSettings => buildScenes.Count;

        static int IndexOf(string name) => buildScenes.FindIndex(s =>
            string.Equals(Path.GetFileNameWithoutExtension(s.path), name, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(s.path, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>The load takes place at the start of the next frame.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneName, mode);
        /// <summary>
        /// Any index is queued here without a check. One outside the build list throws when the
        /// queue is processed, whereas Unity logs an error and loads nothing.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Queue(sceneBuildIndex, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            int index = IndexOf(sceneName ?? "");
            if (index < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            return Queue(index, mode);
        }

        static AsyncOperation Queue(int index, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            pending.Add((index, mode, op));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            SceneData scene = GetSceneByName(sceneName).data;
            if (scene == null) return null;
            Unload(scene);
            // The scene is unloaded at once and the returned operation is already done, whereas
            // Unity unloads over later frames.
            return new AsyncOperation { isDone = true };
        }

        static void Unload(SceneData scene)
        {
            foreach (GameObject root in scene.roots.ToList()) Engine.DestroyNow(root);
            scene.loaded = false;
            scenes.Remove(scene);
        }

        public static Scene GetSceneByName(string name) =>
            new Scene { data = scenes.FirstOrDefault(s => string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase)) };

        public static Scene GetActiveScene() => new Scene { data = active };

        /// <summary>Builds each queued scene with the host's builder, then wakes its objects and tells every script.</summary>
        internal static void ProcessPending()
        {
            var now = pending.ToList();
            pending.Clear();
            foreach (var (index, mode, op) in now)
            {
                if (mode == LoadSceneMode.Single)
                    foreach (SceneData old in scenes.ToList()) Unload(old);
                var scene = new SceneData { name = Path.GetFileNameWithoutExtension(buildScenes[index].path) };
                building = scene;
                try { buildScenes[index].build(); }
                finally { building = null; }
                scene.loaded = true;
                scenes.Add(scene);
                if (mode == LoadSceneMode.Single || active == null) active = scene;
                foreach (GameObject root in scene.roots.ToList())
                    if (root.activeInHierarchy) Engine.Activate(root);
                op.isDone = true;
                Engine.Broadcast("OnLevelWasLoaded", index);
            }
        }
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex) =>
            buildIndex >= 0 && buildIndex < SceneManager.buildScenes.Count ? SceneManager.buildScenes[buildIndex].path : "";
    }
}
