// Stand-in for UnityEngine.Shader: a named handle; global values set on it are dropped (nothing is drawn).
namespace UnityEngine
{
    public sealed class Shader : Object
    {
        public static void SetGlobalInt(string name, int value)
        {
        }
    }
}
