// Part of the engine stand-in (no UnityEngine counterpart): what a host program or a test uses to drive the engine
// stand-in — build objects as a scene load would, run frames, turn objects into prefabs, reset everything.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        // True once Application.Quit was called.
        public static bool QuitRequested => Application.quitRequested;

        // Exceptions thrown by scripts' messages and coroutines since the last Reset (the engine logs them and
        // goes on).
        public static IReadOnlyList<Exception> Errors => EngineLoop.errors;

        // Runs one frame: time advances 1/60 s; Start, FixedUpdate, Update, coroutines, LateUpdate, end-of-frame
        // coroutines, then pending Destroy calls and scene loads.
        public static void RunFrame()
        {
            EngineLoop.RunFrame();
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                EngineLoop.RunFrame();
            }
        }

        // Runs frames until the given span of unscaled time has passed.
        public static void RunSeconds(float seconds)
        {
            RunFrames((int)Math.Ceiling(seconds / Time.FrameStep - 1E-04));
        }

        // Runs frames until the condition holds (checked before each frame); false if it still fails after maxFrames.
        public static bool RunUntil(Func<bool> condition, int maxFrames = 100000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                EngineLoop.RunFrame();
            }
            return condition();
        }

        // Runs build with Awake/OnEnable held back until it returns, as a scene load does, so that fields set in
        // build are in place when the objects wake.
        public static void Build(Action build)
        {
            EngineLoop.Build(build);
        }

        // Takes a GameObject out of the scene as a prefab: it gets no more messages, is not found, survives scene
        // loads; Instantiate makes live clones of it.
        public static GameObject MakePrefab(GameObject prefab)
        {
            EngineLoop.MakeAsset(prefab);
            return prefab;
        }

        // Destroys every object and resets time, input, scenes, Random (seed 0), Resources registrations and the
        // unsaved PlayerPrefs.
        public static void Reset()
        {
            EngineLoop.Reset();
            Time.Reset();
            Input.Reset();
            SceneManagement.SceneManager.Reset();
            Random.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            Application.Reset();
        }
    }
}
