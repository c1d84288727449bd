// Stand-in for ntw.CurvedTextMeshPro.TextProOnACurve: bends a text's mesh along a curve. Nothing is
// drawn here, so rebuilding the mesh does nothing.
using UnityEngine;

namespace ntw.CurvedTextMeshPro
{
    public class TextProOnACurve : MonoBehaviour
    {
        public void UpdateMesh()
        {
        }
    }
}
