// Stand-in for Sirenix.OdinInspector.SerializedMonoBehaviour and SerializedScriptableObject: in the
// add-on they widen what the inspector can save; here they are plain subclasses.
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public class SerializedMonoBehaviour : MonoBehaviour
    {
    }

    public class SerializedScriptableObject : ScriptableObject
    {
    }
}
