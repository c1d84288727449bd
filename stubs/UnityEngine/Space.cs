// Stand-in for UnityEngine.Space: the world or local frame a move or rotation is given in.
namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }
}
