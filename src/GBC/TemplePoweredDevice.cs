/*
 * Base for devices driven by conduit panels. Each managed update it checks every listed panel, and
 * once all are solved it disables itself and calls OnBecomePowered. Start calls the same path with
 * immediate set if the panels were already solved on load.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GBC
{
    public class TemplePoweredDevice : ManagedBehaviour
    {
        [SerializeField]
        private List<TempleConduitPanelVolume> conduitPanels;

        private void Start()
        {
            if (ConduitPanelsSolved())
            {
                BecomePowered(true);
            }
        }

        public override void ManagedUpdate()
        {
            if (ConduitPanelsSolved())
            {
                BecomePowered();
            }
        }

        private bool ConduitPanelsSolved()
        {
            foreach (TempleConduitPanelVolume c in conduitPanels)
            {
                // One unsolved panel is enough to stop, and an empty list counts as solved.
                if (!c.Solved) return false;
            }

            return true;
        }

        private void BecomePowered(bool immediate = false)
        {
            enabled = false;
            OnBecomePowered(immediate);
        }

        /// <summary>
        /// Subclasses override this hook, and the base does nothing. The immediate flag is true
        /// only on the Start path.
        /// </summary>
        protected virtual void OnBecomePowered(bool immediate = false) { }
    }
}
