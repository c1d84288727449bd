// Stand-in for UnityEngine.Animator, AnimatorStateInfo and AnimatorUpdateMode: records the states played and
// the parameters set so a host or test can read them; no clip runs and no animation event fires.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal = 0,
        UnscaledTime = 2
    }

    public struct AnimatorStateInfo
    {
        public AnimatorStateInfo(string stateName, float normalizedTime)
        {
            this.stateName = stateName;
            this.normalizedTime = normalizedTime;
        }

        // Name of the state, kept by the stand-in (the engine keeps only its hash).
        public string stateName { get; }

        public float normalizedTime { get; }
    }

    public class Animator : Behaviour
    {
        private readonly List<string> playedStates = new List<string>();
        private readonly HashSet<string> triggers = new HashSet<string>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private float currentNormalizedTime;

        public float speed { get; set; } = 1f;

        public AnimatorUpdateMode updateMode { get; set; }

        // Host-facing: the last state passed to Play, or null before any.
        public string CurrentStateName { get; private set; }

        // Host-facing: every state passed to Play, oldest first.
        public IReadOnlyList<string> PlayedStates => playedStates;

        public void Play(string stateName)
        {
            Play(stateName, -1, 0f);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            CurrentStateName = stateName;
            currentNormalizedTime = normalizedTime;
            playedStates.Add(stateName);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(CurrentStateName, currentNormalizedTime);
        }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
        }

        public void ResetTrigger(string name)
        {
            triggers.Remove(name);
        }

        // Host-facing: whether SetTrigger was called for the name and not reset since.
        public bool IsTriggerSet(string name)
        {
            return triggers.Contains(name);
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            return bools.TryGetValue(name, out bool value) && value;
        }
    }
}
