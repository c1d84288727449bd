// Stand-in for TMPro.TMP_Asset and TMPro.TMP_FontAsset: font assets that text components point at;
// here empty holders named like the asset they stand for.
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_Asset : ScriptableObject
    {
    }

    public class TMP_FontAsset : TMP_Asset
    {
    }
}
