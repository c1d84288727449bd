/*
 * Publishes the most recently awakened marker as Instance and starts it hidden.
 */
using UnityEngine;

namespace DiskCardGame
{
    public class PlayerMarker : AnimatedGameMapMarker
    {
        public static PlayerMarker Instance { get; private set; }


        private void Awake()
        {
            Instance = this;
            Hide(true);
        }

    }
}
