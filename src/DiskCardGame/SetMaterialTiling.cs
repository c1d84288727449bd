using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Sets the main texture tiling of the renderer's material on the same object.
    /// </summary>
    public class SetMaterialTiling : MonoBehaviour
    {
        public void SetTiling()
        {
            base.GetComponent<Renderer>().material.mainTextureScale = this.tiling;
        }

        [SerializeField]
        private Vector2 tiling = Vector2.one;
    }
}
