// Stand-in for UnityEngine.MonoBehaviour: a script component. The frame loop calls its Awake, OnEnable, Start,
// FixedUpdate, Update, LateUpdate, OnDisable and OnDestroy by name; it runs coroutines.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Coroutines.Stop(routine);
        }

        public void StopAllCoroutines()
        {
            Coroutines.StopAll(this);
        }
    }
}
