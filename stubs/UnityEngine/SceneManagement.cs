// Stand-in for UnityEngine.SceneManagement: scenes registered by index and name by the host, loaded at the end of a frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// LoadScene only queues a load; ProcessPendingLoad later clears Single-mode roots, runs the
    /// registered builder and raises sceneLoaded.
    /// </summary>
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal static readonly Scene DontDestroyOnLoad = new Scene { name = "DontDestroyOnLoad", buildIndex = -1, handle = -1 };
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public int handle { get; internal set; }
        public bool IsValid() { return handle != 0; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, KeyValuePair<string, Action>> scenes = new Dictionary<int, KeyValuePair<string, Action>>();
        static int pending = -1, nextHandle;
        static LoadSceneMode pendingMode;
        internal static Scene activeScene;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return activeScene; }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // An unregistered name gives index 0 here, so scene 0 loads if registered, whereas
            // Unity logs an error and loads nothing.
            LoadScene(scenes.FirstOrDefault(s => s.Value.Key == sceneName).Key, mode);
        }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (!scenes.ContainsKey(sceneBuildIndex)) { Debug.LogError("Scene " + sceneBuildIndex + " couldn't be loaded."); return; }
            pending = sceneBuildIndex;
            pendingMode = mode;
        }

        internal static void Register(int index, string name, Action build) { scenes[index] = new KeyValuePair<string, Action>(name, build); }

        internal static void ProcessPendingLoad()
        {
            if (pending < 0) return;
            int index = pending; var mode = pendingMode;
            pending = -1;
            if (mode == LoadSceneMode.Single)
                foreach (var go in Engine.LiveObjects())
                    if (go.transform.parent == null && go.scene.handle != Scene.DontDestroyOnLoad.handle) Engine.DestroyNow(go);
            var scene = new Scene { name = scenes[index].Key, buildIndex = index, handle = ++nextHandle };
            activeScene = scene;
            scenes[index].Value?.Invoke();
            Time.LevelLoaded();
            sceneLoaded?.Invoke(scene, mode);
        }

        internal static void Reset() { pending = -1; activeScene = default(Scene); sceneLoaded = null; }
    }
}
