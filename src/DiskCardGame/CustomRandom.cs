using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Coin flips and ranges drawn from UnityEngine.Random.
    /// </summary>
    public static class CustomRandom
    {
        public static bool Bool()
        {
            return Random.value < 0.5f;
        }

        /// <summary>
        /// -1 or 1 with equal chance.
        /// </summary>
        public static int Sign()
        {
            return CustomRandom.Bool() ? 1 : -1;
        }

        public static float RandomBetween(float min, float max)
        {
            return Random.Range(min, max);
        }
    }
}
