// Stand-in for UnityEngine.SystemLanguage: the operating system's language as Application reports it.
namespace UnityEngine
{
    public enum SystemLanguage
    {
        English = 10
    }
}
