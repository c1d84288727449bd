/*
 * Debug behaviour holding two unused slow-motion and fast-motion flags.
 */
using UnityEngine;

namespace DiskCardGame
{
    public class DebugWand : ManagedBehaviour
    {
        private bool slowmo;

        private bool fastmo;
    }
}
