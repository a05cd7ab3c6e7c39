// Stand-in for UnityEngine.SceneManagement.SceneManager: scenes are builders the host registers by
// name and build index; loading (at the end of the frame, as Unity does) destroys every root not
// kept by DontDestroyOnLoad, makes the scene active and runs its builder. Own code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly List<KeyValuePair<Scene, Action>> scenes = new List<KeyValuePair<Scene, Action>>();
        static Scene active = new Scene { name = "", buildIndex = 0 };
        static Scene? pending;

        static SceneManager()
        {
            EngineLoop.OnReset(() =>
            {
                scenes.Clear();
                pending = null;
                active = new Scene { name = "", buildIndex = 0 };
            });
        }

        /// <summary>Registers a scene's builder under its name and build index. // host hook</summary>
        public static void RegisterScene(string name, int buildIndex, Action builder) // host hook
        {
            scenes.Add(new KeyValuePair<Scene, Action>(new Scene { name = name, buildIndex = buildIndex }, builder));
        }

        public static Scene GetActiveScene()
        {
            return active;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            Queue(scenes.FirstOrDefault(s => s.Key.buildIndex == sceneBuildIndex), "index " + sceneBuildIndex);
        }

        public static void LoadScene(string sceneName)
        {
            Queue(scenes.FirstOrDefault(s => s.Key.name == sceneName), sceneName);
        }

        static void Queue(KeyValuePair<Scene, Action> scene, string what)
        {
            if (scene.Value == null)
            {
                Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            pending = scene.Key;
        }

        internal static void FlushLoad()
        {
            if (pending == null)
            {
                return;
            }
            Scene scene = pending.Value;
            pending = null;
            foreach (Transform root in EngineLoop.roots.ToArray())
            {
                GameObject go = root.gameObject;
                if (!go.keptOnLoad && !go.assetRoot)
                {
                    EngineLoop.DestroyNow(go);
                }
            }
            active = scene;
            scenes.First(s => s.Key.buildIndex == scene.buildIndex && s.Key.name == scene.name).Value();
        }
    }
}
