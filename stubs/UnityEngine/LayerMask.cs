// Stand-in for UnityEngine.LayerMask: a layer bit mask. The engine's built-in layers keep their numbers; any other
// layer name gets the next free number from 8 the first time it is named, so names and numbers stay consistent.
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
            null, null, null, null, null };

        public static int NameToLayer(string layerName)
        {
            int free = -1;
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] == layerName)
                {
                    return i;
                }
                if (free < 0 && i >= 8 && names[i] == null)
                {
                    free = i;
                }
            }
            if (free >= 0 && !string.IsNullOrEmpty(layerName))
            {
                names[free] = layerName;
            }
            return free;
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < names.Length ? names[layer] ?? "" : "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
