// Stand-in for UnityEngine.Coroutine: a routine started by MonoBehaviour.StartCoroutine; yield it to wait for it.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal bool failed;
        internal Coroutines.Wait wait;
        internal int waitFrame;
        internal double waitTime;
        internal AsyncOperation waitOperation;
        internal Coroutine child;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }
}
