/*
 * Shows a rule's render texture on the painting's renderer material.
 */
using UnityEngine;

namespace DiskCardGame
{
    public class RulePainting : ManagedBehaviour
    {
        [SerializeField]
        private Renderer paintingRenderer;

        public void AssignRenderTexture(RenderTexture t)
        {
            this.paintingRenderer.material.mainTexture = t;
        }
    }
}
