// Stand-in for Pixelplacement.TweenSystem.TweenBase: one running tween. It waits its delay, reads
// its start value, moves the value over its duration (eased by its curve, looping if asked), sets
// the end value and calls its complete callback. TweenEngine ticks it once a frame.
using System;
using UnityEngine;

namespace Pixelplacement.TweenSystem
{
    public class TweenBase
    {
        private readonly UnityEngine.Object target;

        private readonly bool hasTarget;

        private readonly float duration;

        private readonly float delay;

        private readonly AnimationCurve easeCurve;

        private readonly Tween.LoopType loop;

        private readonly Action startCallback;

        private readonly Action completeCallback;

        private readonly bool obeyTimescale;

        // Reads the start value when the delay is over and returns the setter for an eased
        // percentage (0 is the start value, 1 the end value).
        private readonly Func<Action<float>> begin;

        private readonly float startTime;

        private Action<float> apply;

        internal TweenBase(UnityEngine.Object target, int targetInstanceID, string kind, float duration, float delay, AnimationCurve easeCurve, Tween.LoopType loop, Action startCallback, Action completeCallback, bool obeyTimescale, Func<Action<float>> begin)
        {
            this.target = target;
            hasTarget = !ReferenceEquals(target, null);
            TargetInstanceID = targetInstanceID;
            Kind = kind;
            this.duration = duration;
            this.delay = delay;
            this.easeCurve = easeCurve;
            this.loop = loop;
            this.startCallback = startCallback;
            this.completeCallback = completeCallback;
            this.obeyTimescale = obeyTimescale;
            this.begin = begin;
            startTime = Now;
        }

        internal int TargetInstanceID { get; }

        // The property that is tweened; a newer tween of the same kind on the same target replaces
        // this one.
        internal string Kind { get; }

        internal bool Begun => apply != null;

        internal bool Finished { get; private set; }

        private float Now => obeyTimescale ? Time.time : Time.unscaledTime;

        /// <summary>
        /// Ends the tween where it is, without its complete callback.
        /// </summary>
        public void Stop()
        {
            Finished = true;
        }

        /// <summary>
        /// Puts the value back to where the tween started and ends it, without its complete
        /// callback.
        /// </summary>
        public void Cancel()
        {
            if (!Finished && Begun)
            {
                apply(0f);
            }
            Finished = true;
        }

        /// <summary>
        /// Advances the tween to the current time. Returns true on the frame it begins (its delay
        /// is over), so that the engine can stop older tweens of the same kind on the target.
        /// </summary>
        internal bool Tick()
        {
            if (hasTarget && target == null)
            {
                Finished = true;
                return false;
            }
            float elapsed = Now - startTime - delay;
            if (elapsed < 0f)
            {
                return false;
            }
            bool begunNow = false;
            if (!Begun)
            {
                apply = begin();
                begunNow = true;
                startCallback?.Invoke();
                if (Finished)
                {
                    return true;
                }
            }
            if (duration <= 0f || (loop == Tween.LoopType.None && elapsed >= duration))
            {
                apply(1f);
                Finished = true;
                completeCallback?.Invoke();
                return begunNow;
            }
            float cycles = elapsed / duration;
            float cycle = (float)Math.Floor(cycles);
            float percentage = cycles - cycle;
            if (loop == Tween.LoopType.PingPong && cycle % 2f == 1f)
            {
                percentage = 1f - percentage;
            }
            apply(easeCurve == null ? percentage : easeCurve.Evaluate(percentage));
            return begunNow;
        }
    }
}
