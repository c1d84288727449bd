// Stand-in for UnityEngine.Shader: a named handle; global values set on it are only recorded.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> globalInts = new Dictionary<string, int>();

        public static void SetGlobalInt(string name, int value)
        {
            globalInts[name] = value;
        }

        public static int GetGlobalInt(string name)
        {
            return globalInts.TryGetValue(name, out int value) ? value : 0;
        }
    }
}
