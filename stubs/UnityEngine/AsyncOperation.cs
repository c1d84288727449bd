// Stand-in for UnityEngine.AsyncOperation: a scene load in progress. It completes at the end of a frame once
// allowSceneActivation is true; a coroutine can yield it to wait for that.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal Action activate;
        internal int requestFrame;

        public bool isDone { get; private set; }

        public bool allowSceneActivation { get; set; } = true;

        // Called at the end of each frame; finishes the operation when it may.
        internal bool TryComplete()
        {
            if (isDone || !allowSceneActivation || Time.frameCount <= requestFrame)
            {
                return isDone;
            }
            isDone = true;
            activate?.Invoke();
            return true;
        }
    }
}
