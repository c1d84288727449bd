// Stand-in for UnityEngine.MaterialPropertyBlock: a holder of per-renderer colour overrides; float overrides
// are dropped (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        public Color GetColor(string name)
        {
            return colors.TryGetValue(name, out Color value) ? value : default(Color);
        }

        /// <summary>
        /// Ignores the value; Unity's block stores it for the renderer to use.
        /// </summary>
        public void SetFloat(string name, float value)
        {
        }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            colors.Clear();
            foreach (KeyValuePair<string, Color> pair in other.colors)
            {
                colors[pair.Key] = pair.Value;
            }
        }
    }
}
