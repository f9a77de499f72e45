// Stand-in for UnityEngine.SceneManagement: there are no scene files, so the whole headless world is
// one scene ("Main") that is always loaded and active; loading a scene by name or index replaces it
// with an empty one (every object not kept by DontDestroyOnLoad is destroyed) and raises sceneLoaded.
using System;
using System.Collections.Generic;
using Stubs.Engine;

namespace UnityEngine.SceneManagement
{
    public struct Scene : IEquatable<Scene>
    {
        internal int _handle;
        internal string _name;

        public string name => _name ?? "";
        public string path => "Assets/Scenes/" + name + ".unity";
        public int buildIndex => 0;
        public bool isLoaded => _handle != 0;
        public bool IsValid() => _handle != 0;
        public int handle => _handle;

        public int rootCount
        {
            get { return GetRootGameObjects().Length; }
        }

        public GameObject[] GetRootGameObjects()
        {
            var roots = new List<GameObject>();
            foreach (var go in Registry.Roots)
            {
                if (!go._destroyed && !go._dontDestroyOnLoad)
                {
                    roots.Add(go);
                }
            }
            return roots.ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a._handle == b._handle;
        public static bool operator !=(Scene a, Scene b) => a._handle != b._handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public bool Equals(Scene other) => _handle == other._handle;
        public override int GetHashCode() => _handle;
    }

    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public static class SceneManager
    {
        private static Scene _active = new Scene { _handle = 1, _name = "Main" };

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static event Action<Scene> sceneUnloaded;

        public static event Action<Scene, Scene> activeSceneChanged;

        public static int sceneCount => 1;

        public static int sceneCountInBuildSettings => 1;

        public static Scene GetActiveScene()
        {
            return _active;
        }

        public static bool SetActiveScene(Scene scene)
        {
            return scene == _active;
        }

        public static Scene GetSceneAt(int index)
        {
            return _active;
        }

        public static Scene GetSceneByName(string name)
        {
            return name == _active.name ? _active : default(Scene);
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(_active.name, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            var old = _active;
            if (mode == LoadSceneMode.Single)
            {
                foreach (var root in Registry.Roots.ToArray())
                {
                    if (!root._dontDestroyOnLoad)
                    {
                        Lifecycle.DestroyNow(root);
                    }
                }
                sceneUnloaded?.Invoke(old);
            }
            _active = new Scene { _handle = old._handle + 1, _name = sceneName };
            sceneLoaded?.Invoke(_active, mode);
            activeSceneChanged?.Invoke(old, _active);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            FrameQueue.Post(() =>
            {
                LoadScene(sceneName, mode);
                op.Finish();
            });
            return op;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return LoadSceneAsync(_active.name, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            _active = new Scene { _handle = 1, _name = "Main" };
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }
    }
}
