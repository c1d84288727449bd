// Stand-in for UnityEngine.SceneManagement.SceneManager: loading a scene drops every root object that is not kept
// with DontDestroyOnLoad (calling OnDisable/OnDestroy) and makes the named scene active. Scenes are not written: a
// scene starts empty unless a host registered a builder for its name, which the load then runs. A load asked for
// during a frame happens at the end of that frame; one asked for between frames happens at once.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<AsyncOperation> pending = new List<AsyncOperation>();
        private static Scene activeScene = new Scene(string.Empty);

        public static Scene GetActiveScene()
        {
            return activeScene;
        }

        public static void LoadScene(string sceneName)
        {
            if (EngineLoop.InFrame)
            {
                LoadSceneAsync(sceneName);
            }
            else
            {
                Load(sceneName);
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation operation = new AsyncOperation
            {
                requestFrame = EngineLoop.InFrame ? Time.frameCount - 1 : Time.frameCount,
                activate = () => Load(sceneName)
            };
            pending.Add(operation);
            return operation;
        }

        // Host side: the action that builds a scene's objects when the scene loads.
        public static void RegisterSceneBuilder(string name, Action build)
        {
            builders[name] = build;
        }

        private static void Load(string sceneName)
        {
            EngineLoop.DestroySceneObjects();
            activeScene = new Scene(sceneName);
            if (builders.TryGetValue(sceneName, out Action build))
            {
                EngineLoop.Build(build);
            }
        }

        internal static void EndOfFrame()
        {
            foreach (AsyncOperation operation in pending.ToArray())
            {
                if (operation.TryComplete())
                {
                    pending.Remove(operation);
                }
            }
        }

        internal static void Reset()
        {
            builders.Clear();
            pending.Clear();
            activeScene = new Scene(string.Empty);
        }
    }
}
