// Stand-in for Pixelplacement.Tween: starts tweens of transforms, colours, shader values, lights and
// cameras. Each call returns the TweenBase that TweenEngine runs on the frame loop: it waits its
// delay, moves the value from where it is then to the end value over its duration (shaped by the
// ease curve), sets the end value and calls completeCallback. A newer tween of the same property on
// the same target stops the older one when it begins. With obeyTimescale (the default) the tween
// follows Time.time, else Time.unscaledTime, so it keeps running at timeScale 0.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Pixelplacement.TweenSystem;
using UnityEngine;

namespace Pixelplacement
{
    public static class Tween
    {
        public enum LoopType
        {
            None,
            Loop,
            PingPong
        }

        private static readonly System.Random shakeRandom = new System.Random();

        public static AnimationCurve EaseLinear { get; } = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));

        public static AnimationCurve EaseIn { get; } = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 2f, 2f));

        public static AnimationCurve EaseInStrong { get; } = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 3f, 3f));

        public static AnimationCurve EaseOut { get; } = new AnimationCurve(new Keyframe(0f, 0f, 2f, 2f), new Keyframe(1f, 1f, 0f, 0f));

        public static AnimationCurve EaseOutStrong { get; } = new AnimationCurve(new Keyframe(0f, 0f, 3f, 3f), new Keyframe(1f, 1f, 0f, 0f));

        public static AnimationCurve EaseInOut { get; } = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 0f, 0f));

        // Overshoots the end value, swings back below it and settles.
        public static AnimationCurve EaseSpring { get; } = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(0.5f, 1.15f, 0f, 0f), new Keyframe(0.75f, 0.95f, 0f, 0f), new Keyframe(1f, 1f, 0f, 0f));

        // Reaches the end value, drops back and reaches it again.
        public static AnimationCurve EaseBounce { get; } = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(0.5f, 1f, 4f, -2f), new Keyframe(0.75f, 0.85f, 0f, 0f), new Keyframe(1f, 1f, 2f, 0f));

        /// <summary>
        /// Ends every tween on the object with this instance id where it is.
        /// </summary>
        public static void Stop(int targetInstanceID)
        {
            TweenEngine.End(targetInstanceID, false);
        }

        /// <summary>
        /// Ends every tween on the object with this instance id and puts each value back to where
        /// its tween started.
        /// </summary>
        public static void Cancel(int targetInstanceID)
        {
            TweenEngine.End(targetInstanceID, true);
        }

        public static TweenBase Position(Transform target, Vector3 endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            return Run(target, "Position", duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale, delegate
            {
                Vector3 startValue = target.position;
                return delegate(float t)
                {
                    target.position = startValue + (endValue - startValue) * t;
                };
            });
        }

        public static TweenBase LocalPosition(Transform target, Vector3 endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            return Run(target, "LocalPosition", duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale, delegate
            {
                Vector3 startValue = target.localPosition;
                return delegate(float t)
                {
                    target.localPosition = startValue + (endValue - startValue) * t;
                };
            });
        }

        public static TweenBase AnchoredPosition(RectTransform target, Vector2 endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            return Run(target, "AnchoredPosition", duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale, delegate
            {
                Vector2 startValue = target.anchoredPosition;
                return delegate(float t)
                {
                    target.anchoredPosition = startValue + (endValue - startValue) * t;
                };
            });
        }

        public static TweenBase Rotation(Transform target, Vector3 endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            return Rotation(target, Quaternion.Euler(endValue), duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale);
        }

        public static TweenBase Rotation(Transform target, Quaternion endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            return Run(target, "Rotation", duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale, delegate
            {
                Quaternion startValue = target.rotation;
                return delegate(float t)
                {
                    target.rotation = Slerp(startValue, endValue, t);
                };
            });
        }

        public static TweenBase LocalRotation(Transform target, Vector3 endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            return LocalRotation(target, Quaternion.Euler(endValue), duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale);
        }

        public static TweenBase LocalRotation(Transform target, Quaternion endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            return Run(target, "LocalRotation", duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale, delegate
            {
                Quaternion startValue = target.localRotation;
                return delegate(float t)
                {
                    target.localRotation = Slerp(startValue, endValue, t);
                };
            });
        }

        /// <summary>
        /// Turns the target by amount (Euler degrees, so 360 is a full turn) about the world axes or
        /// its own.
        /// </summary>
        public static TweenBase Rotate(Transform target, Vector3 amount, Space space, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            return Run(target, "Rotate", duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale, delegate
            {
                Quaternion startValue = target.rotation;
                return delegate(float t)
                {
                    Quaternion turn = Quaternion.Euler(amount * t);
                    target.rotation = space == Space.World ? turn * startValue : startValue * turn;
                };
            });
        }

        /// <summary>
        /// Turns the target to face targetPosition.
        /// </summary>
        public static TweenBase LookAt(Transform target, Vector3 targetPosition, Vector3 up, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            return Run(target, "Rotation", duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale, delegate
            {
                Quaternion startValue = target.rotation;
                Quaternion endValue = Quaternion.LookRotation(targetPosition - target.position, up);
                return delegate(float t)
                {
                    target.rotation = Slerp(startValue, endValue, t);
                };
            });
        }

        public static TweenBase LocalScale(Transform target, Vector3 endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            return Run(target, "LocalScale", duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale, delegate
            {
                Vector3 startValue = target.localScale;
                return delegate(float t)
                {
                    target.localScale = startValue + (endValue - startValue) * t;
                };
            });
        }

        /// <summary>
        /// Moves the local position randomly around initialPosition, up to intensity on each axis,
        /// fading out over the duration, and leaves it at initialPosition.
        /// </summary>
        public static TweenBase Shake(Transform target, Vector3 initialPosition, Vector3 intensity, float duration, float delay = 0f, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            return Run(target, "Shake", duration, delay, null, loop, startCallback, completeCallback, obeyTimescale, delegate
            {
                return delegate(float t)
                {
                    float strength = t <= 0f || t >= 1f ? 0f : 1f - t;
                    Vector3 offset = new Vector3(intensity.x * NextShake(), intensity.y * NextShake(), intensity.z * NextShake());
                    target.localPosition = initialPosition + offset * strength;
                };
            });
        }

        public static TweenBase Color(SpriteRenderer target, Color endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            return Run(target, "Color", duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale, delegate
            {
                Color startValue = target.color;
                return delegate(float t)
                {
                    target.color = UnityEngine.Color.LerpUnclamped(startValue, endValue, t);
                };
            });
        }

        public static TweenBase Color(Light target, Color endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            return Run(target, "Color", duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale, delegate
            {
                Color startValue = target.color;
                return delegate(float t)
                {
                    target.color = UnityEngine.Color.LerpUnclamped(startValue, endValue, t);
                };
            });
        }

        public static TweenBase ShaderColor(Material target, string propertyName, Color endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            return Run(target, "ShaderColor " + propertyName, duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale, delegate
            {
                Color startValue = target.GetColor(propertyName);
                return delegate(float t)
                {
                    target.SetColor(propertyName, UnityEngine.Color.LerpUnclamped(startValue, endValue, t));
                };
            });
        }

        public static TweenBase ShaderFloat(Material target, string propertyName, float endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            return Run(target, "ShaderFloat " + propertyName, duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale, delegate
            {
                float startValue = target.GetFloat(propertyName);
                return delegate(float t)
                {
                    target.SetFloat(propertyName, startValue + (endValue - startValue) * t);
                };
            });
        }

        /// <summary>
        /// Tweens a colour in the property block and sets the block on every renderer. The start
        /// value is the block's colour as the first renderer holds it.
        /// </summary>
        public static TweenBase ShaderColorPropertyBlock(List<Renderer> renderers, MaterialPropertyBlock propertyBlock, string propertyName, Color endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            return Run(null, RuntimeHelpers.GetHashCode(renderers), "ShaderColorPropertyBlock " + propertyName, duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale, delegate
            {
                if (renderers.Count > 0)
                {
                    renderers[0].GetPropertyBlock(propertyBlock);
                }
                Color startValue = propertyBlock.GetColor(propertyName);
                return delegate(float t)
                {
                    propertyBlock.SetColor(propertyName, UnityEngine.Color.LerpUnclamped(startValue, endValue, t));
                    foreach (Renderer renderer in renderers)
                    {
                        if (renderer != null)
                        {
                            renderer.SetPropertyBlock(propertyBlock);
                        }
                    }
                };
            });
        }

        public static TweenBase LightRange(Light target, float endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            return Run(target, "LightRange", duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale, delegate
            {
                float startValue = target.range;
                return delegate(float t)
                {
                    target.range = startValue + (endValue - startValue) * t;
                };
            });
        }

        public static TweenBase LightIntensity(Light target, float endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            return Run(target, "LightIntensity", duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale, delegate
            {
                float startValue = target.intensity;
                return delegate(float t)
                {
                    target.intensity = startValue + (endValue - startValue) * t;
                };
            });
        }

        /// <summary>
        /// The one tween whose last flag is obeyTimescale: when false it runs on unscaled time.
        /// </summary>
        public static TweenBase FieldOfView(Camera target, float endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            return Run(target, "FieldOfView", duration, delay, easeCurve, loop, startCallback, completeCallback, !obeyTimescale, delegate
            {
                float startValue = target.fieldOfView;
                return delegate(float t)
                {
                    target.fieldOfView = startValue + (endValue - startValue) * t;
                };
            });
        }

        private static TweenBase Run(UnityEngine.Object target, string kind, float duration, float delay, AnimationCurve easeCurve, LoopType loop, Action startCallback, Action completeCallback, bool obeyTimescale, Func<Action<float>> begin)
        {
            return Run(target, target.GetInstanceID(), kind, duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale, begin);
        }

        private static TweenBase Run(UnityEngine.Object target, int targetInstanceID, string kind, float duration, float delay, AnimationCurve easeCurve, LoopType loop, Action startCallback, Action completeCallback, bool obeyTimescale, Func<Action<float>> begin)
        {
            return TweenEngine.Run(new TweenBase(target, targetInstanceID, kind, duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale, begin));
        }

        private static float NextShake()
        {
            return (float)(shakeRandom.NextDouble() * 2.0 - 1.0);
        }

        // Spherical interpolation that also follows an ease curve past 0 or 1.
        private static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            if (dot < 0f)
            {
                dot = -dot;
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            }
            float wa;
            float wb;
            if (dot > 0.9995f)
            {
                wa = 1f - t;
                wb = t;
            }
            else
            {
                double angle = Math.Acos(dot);
                double sin = Math.Sin(angle);
                wa = (float)(Math.Sin((1f - t) * angle) / sin);
                wb = (float)(Math.Sin(t * angle) / sin);
            }
            Quaternion q = new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
            float length = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
        }
    }
}
