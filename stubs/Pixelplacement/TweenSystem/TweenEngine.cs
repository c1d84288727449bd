// Stand-in for Pixelplacement's tween engine: a hidden object kept across scene loads whose Update
// ticks every running tween once a frame. It is made on the first tween; if it is destroyed (for
// example when a test clears the world) the next tween makes a new one without the old tweens.
using System.Collections.Generic;
using UnityEngine;

namespace Pixelplacement.TweenSystem
{
    internal sealed class TweenEngine : MonoBehaviour
    {
        private static TweenEngine instance;

        private readonly List<TweenBase> tweens = new List<TweenBase>();

        internal static TweenBase Run(TweenBase tween)
        {
            if (instance == null)
            {
                GameObject host = new GameObject("Tween Engine");
                DontDestroyOnLoad(host);
                instance = host.AddComponent<TweenEngine>();
            }
            instance.tweens.Add(tween);
            return tween;
        }

        /// <summary>
        /// Ends every tween on the target; a cancel also puts each value back to its start.
        /// </summary>
        internal static void End(int targetInstanceID, bool rewind)
        {
            if (instance == null)
            {
                return;
            }
            foreach (TweenBase tween in instance.tweens)
            {
                if (tween.TargetInstanceID == targetInstanceID)
                {
                    if (rewind)
                    {
                        tween.Cancel();
                    }
                    else
                    {
                        tween.Stop();
                    }
                }
            }
        }

        private void Update()
        {
            foreach (TweenBase tween in tweens.ToArray())
            {
                if (!tween.Finished && tween.Tick())
                {
                    foreach (TweenBase other in tweens)
                    {
                        if (other != tween && other.Begun && other.TargetInstanceID == tween.TargetInstanceID && other.Kind == tween.Kind)
                        {
                            other.Stop();
                        }
                    }
                }
            }
            tweens.RemoveAll(tween => tween.Finished);
        }
    }
}
